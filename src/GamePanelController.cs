/*
 * Drives the in-game HUD texts and star icons held in GameCanvasData. Init must run first: it
 * stores data, fills in the starting texts and records each element's starting x scale. Each
 * update method then writes its value, and most of them call BumpScale. BumpScale grows the
 * element to scale 1.5 over 0.1 s and shrinks it back to the recorded scale over another 0.1 s.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class GamePanelController : MonoBehaviour
{
    private GameCanvasData data;
    private float diamondTextInitScale;
    private float energyTextInitScale;
    private float starInitScale;
    private string prevEnergyRichText;

    [NonSerialized]
    public bool DisableEnergyTextUpdates;




    /// <summary>
    /// StarsTransformsList[0] is read, so the star list must hold at least one entry when Init is
    /// called.
    /// </summary>
    public void Init(string levelName, bool hideLevelNameTitle, string energyRichText, GameCanvasData data)
    {
        this.data = data;

        if (hideLevelNameTitle)
        {
            data.LevelTitleText.gameObject.SetActive(false);
        }

        data.LevelNameText.text = levelName;
        data.DiamondCountText.text = "0";
        data.MoveCountText.text = "0";
        data.EnergyCountText.text = energyRichText;

        diamondTextInitScale = data.DiamondCountText.transform.localScale.x;
        energyTextInitScale = data.EnergyCountText.transform.localScale.x;
        starInitScale = data.StarsTransformsList[0].transform.localScale.x;
    }

    public void UpdateMoveCount(int moveCount)
    {
        data.MoveCountText.text = moveCount.ToString();
    }

    public void UpdateDiamondCount(int diamondsCount)
    {
        data.DiamondCountText.text = diamondsCount.ToString();
        BumpScale(data.DiamondCountText.transform, diamondTextInitScale);
    }

    public void UpdateEnergyRichText(string energyRichText)
    {
        // DisableEnergyTextUpdates blocks all energy changes. Otherwise the text is rewritten and
        // bumped only when it differs from the last value applied here.
        if (DisableEnergyTextUpdates) return;

        if (energyRichText != prevEnergyRichText)
        {
            data.EnergyCountText.text = energyRichText.ToString();
            BumpScale(data.EnergyCountText.transform, energyTextInitScale);

            prevEnergyRichText = energyRichText;
        }
    }

    /// <summary>
    /// Stars are only ever turned on, never off. For example, with starsCount 2 and only star 0
    /// active, star 1 is activated and bumped, and star 0 is left as it is.
    /// </summary>
    public void UpdateStarCount(int starsCount)
    {
        for (int i = 0; i < data.StarsTransformsList.Count; i++)
        {
            if (i + 1 <= starsCount && data.StarsTransformsList[i].gameObject.activeSelf == false)
            {
                data.StarsTransformsList[i].gameObject.SetActive(true);
                BumpScale(data.StarsTransformsList[i], starInitScale);
            }
        }
    }

    private void BumpScale(Transform trans, float initScale, Action OnComplete = null)
    {
        // Killing the tweens on this transform first stops an earlier bump still in progress, so
        // repeated calls restart the animation instead of running tweens over each other.
        DOTween.Kill(trans);

        float halfTime = .1f;
        trans.DOScale(1.5f, halfTime).OnComplete(delegate
        {
            trans.DOScale(initScale, halfTime).OnComplete(() => { OnComplete?.Invoke(); });
        });
    }
}
