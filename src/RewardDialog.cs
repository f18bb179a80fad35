/*
 * The wheel of fortune's prize dialog: the prize's text and picture, and a home button that fades
 * the dialog out and then calls OnHomePressed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Canvas))]
public class RewardDialog : DialogBase
{
    public Text RewardText;
    public ImageTK2D RewardImage;

    public Action OnHomePressed;

    public void SetReward(string text, int spriteId)
    {
        RewardText.text = text;
        RewardImage.spriteId = spriteId;
    }

    public void UI_Home()
    {
        FadeOut(() =>
        {
            if (OnHomePressed != null)
            {
                OnHomePressed();
            }
        });
    }
}
