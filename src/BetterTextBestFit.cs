/*
 * Resizes a bitmap-font Text whenever its string changes. It grows the font one point at a time
 * while the text falls short of the rect in either direction, up to MaxSize. It then shrinks it
 * while the text overflows either way, down to MinSize. The Shadow's distance is scaled to match
 * the new size.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class BetterTextBestFit : MonoBehaviour {

  private Text text;
  private RectTransform rectTrans;
  private Shadow shadow;
  private string lastText;
  private bool dirty = true;

  public int MaxSize = 100;

  public int MinSize = 10;

  private int initialFontSize = 30;

  private Vector2 shadowDist = Vector2.zero;

  void Awake() {
    text = GetComponent<Text>();
    rectTrans = GetComponent<RectTransform>();
    shadow = GetComponent<UnityEngine.UI.Shadow>();

    lastText = text.text;

    initialFontSize = text.fontSize;
    shadowDist = shadow.effectDistance;

    if (text.font.dynamic) {
      Debug.LogError("BetterTextBestFit component doesn't support dynamic fonts.");
    }
  }

  void LateUpdate() {
    if ( text.font.dynamic ) {
      Debug.LogError("BetterTextBestFit component doesn't support dynamic fonts.");
      return;
    }

    if ( lastText != text.text ) {
      dirty = true;
      lastText = text.text;
    }

    if ( dirty ) {
      dirty = false;

      // One counter spans both loops, so together they take about 100 steps at most; dirty starts
      // true, so the first LateUpdate also fits.
      int cicles = 0;
      while (text.preferredWidth < rectTrans.rect.width ||
        text.preferredHeight < rectTrans.rect.height )
      {
        if ( text.fontSize + 1 > MaxSize )
          break;

        text.fontSize++;

        cicles++;
        if ( cicles > 100 )
          break;
      }

      while (text.preferredWidth > rectTrans.rect.width ||
             text.preferredHeight > rectTrans.rect.height ) {
        if ( text.fontSize - 1 < MinSize )
          break;

        text.fontSize--;

        cicles++;
        if ( cicles > 100 )
          break;
      }

      // Example: starting size 30, new size 45 and distance (2,-2) give (3,-3).
      shadow.effectDistance = shadowDist * ( (float) text.fontSize / (float) initialFontSize );
    }
  }
}
