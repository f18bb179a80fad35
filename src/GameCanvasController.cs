/*
 * Picks one of two canvas layouts at startup by comparing the screen's width-to-height ratio with
 * 3:4. It activates the matching canvas and points the camera-fit component at that canvas's game
 * area. GetCanvasData repeats the test on the ratio stored in Awake, so callers get the canvas
 * that was activated.
 */
using UnityEngine;

public class GameCanvasController : MonoBehaviour {
    private const float iPadAspectRatio = 3f / 4f;

    public GameCanvasData Canvas_Normal;
    public GameCanvasData Canvas_iPad;
    public CameraViewFitUI CameraFitUI;

    /// <summary>
    /// Read once in Awake; later screen resizes are not seen.
    /// </summary>
    private float aspectRatio;

    void Awake () {
        aspectRatio = (float) Screen.width / Screen.height;
        // A ratio within 0.025 of 0.75 counts as a match: 1536x2048 gives exactly 0.75, while
        // 1080x1920 gives 0.5625 and takes the normal branch.
        if (Mathf.Abs(aspectRatio-iPadAspectRatio) < 0.025f) {
            //iPad
            Canvas_Normal.gameObject.SetActive(false);
            Canvas_iPad.gameObject.SetActive(true);
            CameraFitUI.Target = Canvas_iPad.GameArea;
            CameraFitUI.ShiftY = -3f;
            CameraFitUI.ClampToLeft = true;
        }
        else {
            //normal
            Canvas_Normal.gameObject.SetActive(true);
            Canvas_iPad.gameObject.SetActive(false);
            CameraFitUI.Target = Canvas_Normal.GameArea;
            CameraFitUI.ClampToLeft = false;
        }
    }

    public GameCanvasData GetCanvasData () {
        if (Mathf.Abs(aspectRatio - iPadAspectRatio) < 0.025f) {
            return Canvas_iPad;
        }
        else {
            return Canvas_Normal;
        }
    }
}
