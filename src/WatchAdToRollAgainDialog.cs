/*
 * Offered after a wheel of fortune prize while a rewarded video is at hand: watching it to the end
 * unlocks the wheel again and calls OnRollAgain; "no" calls OnNoPressed.
 */
using System;
using GameData_ns;
using Garvetra.Unity.Localization;
using UnityEngine;

[RequireComponent(typeof(Canvas))]
public class WatchAdToRollAgainDialog : DialogBase
{
    public Action OnNoPressed;
    public Action OnRollAgain;

    public static bool ShouldShow()
    {
        return HeyzapAds.Instance.HasRewarded();
    }

    public void UI_No()
    {
        FadeOut(() =>
        {
            if (OnNoPressed != null)
            {
                OnNoPressed();
            }
        });
    }

    public void UI_WatchAd()
    {
        HeyzapAds.Instance.ShowRewarded(
            () =>
            {
                NotificationManager.Instance.DisplayNotification(Translator.T("NOTIFICATION_VIDEO_SKIPPED"), null);
            },
            () =>
            {
                GameDataService.Instance.UnlockWheelOfFortune();
                FadeOut(() =>
                {
                    if (OnRollAgain != null)
                    {
                        OnRollAgain();
                    }
                });
            });
    }
}
