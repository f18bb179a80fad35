/*
 * Shows the player's energy and diamond counts and refreshes them when the data service reports a
 * change to either. Energy can be earned through a rewarded video or bought for diamonds. A
 * purchase animates diamond icons from the counter to the buy icon, then an energy icon from the
 * buy icon to the energy counter. Setup must supply the UI camera first, because icon screen
 * positions are computed through CameraUI.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Garvetra.Unity;
using DG.Tweening;
using Garvetra.Unity.Localization;

[RequireComponent(typeof(Canvas))]
public class NoEnergyDialog : DialogBase
{
	public Text EnergyDisplay;
	public Text DiamondsDisplay;

    public GameObject DiamondIconPrefab;
    public GameObject EnergyIconPrefab;

    public RectTransform buyIcon;
    public RectTransform energyIcon;
    public RectTransform diamondIcon;

	public Button BuyEnergWithDiamondsButton;

	/// <summary>
	/// While this is true, updateUI and the buy button do nothing. The energy text therefore keeps
	/// its pre-purchase value until the flying energy icon lands.
	/// </summary>
	private bool isFalseData;

    public void Setup(Camera canvasWorldcamera) {
        this.CameraUI = canvasWorldcamera;
        GetComponent<Canvas>().worldCamera = canvasWorldcamera;
    }

	void Start ()
	{
	    updateUI();
	    // The handler is removed in OnDestroy, which null-checks Instance in case the service is
	    // already gone.
	    GameData_ns.GameDataService.Instance.OnDataChanged += this.gameDataService_OnDataChanged;
	}

    void gameDataService_OnDataChanged(GameData_ns.GameDataService.DataChangedReason reason)
    {
        // Any other change reason leaves the displays untouched.
        if (reason == GameData_ns.GameDataService.DataChangedReason.DIAMOND_CHANGE || 
            reason == GameData_ns.GameDataService.DataChangedReason.ENERGY_CHANGE || 
            reason == GameData_ns.GameDataService.DataChangedReason.ALL)
        {
            updateUI();
        }
    }

    void updateUI() {
        if (this.isFalseData)
            return;

		EnergyDisplay.text = GameData_ns.GameDataService.Data.GetEnergyRichText();
		DiamondsDisplay.text = GameData_ns.GameDataService.Data.Diamonds.ToString();
    }

    void OnDestroy() {
        if (GameData_ns.GameDataService.Instance != null)
            GameData_ns.GameDataService.Instance.OnDataChanged -= this.gameDataService_OnDataChanged;
    }

    public void UI_WatchVideoButtonPressed()
    {
        // The first callback only shows the skipped notice. The second shows the completion notice
        // and grants one energy.
        HeyzapAds.Instance.ShowRewarded(delegate
        {
            NotificationManager.Instance.DisplayNotification(Translator.Instance.GetText("NOTIFICATION_VIDEO_SKIPPED"));
        },
        delegate
        {
            NotificationManager.Instance.DisplayNotification(Translator.T("NOENERGYDIALOG_WATCH_VIDEO_COMPLETE"));
            GameData_ns.GameDataService.Instance.AddEnergy(1);
        });
    }

    public void UI_BuyEnergyButtonPressed()
    {
        if (this.isFalseData)
            return;

        if (GameData_ns.GameDataService.IsEnergyMaxedOut)
        {
            // Any notification with the same tag is hidden before it is shown again under that
            // tag. The same pattern is used for the diamond shortage below.
            NotificationManager.Instance.HideNotificationTag("energyIsFullAlready");
            NotificationManager.Instance.DisplayNotification(Translator.Instance.GetText("NOTIFICATION_ENERGY_IS_FULL_ALREADY"), "energyIsFullAlready");
        }
        else
        {
            // One energy costs 50 diamonds.
            int needDiamondToBuy = 50;
            if (GameData_ns.GameDataService.Data.Diamonds >= needDiamondToBuy)        
            {
                GameData_ns.GameDataService.Instance.SpendDiamonds(needDiamondToBuy);
                // This refresh runs before the flag is set, so the diamond counter shows the lower
                // balance at once.
                this.updateUI();

                // The flag is set before AddEnergy, so the refresh triggered by that change is
                // skipped.
                this.isFalseData = true;

                GameData_ns.GameDataService.Instance.AddEnergy(1);
             
                // The button is disabled until the energy icon's end callback enables it again,
                // which blocks repeat purchases mid-animation.
                this.BuyEnergWithDiamondsButton.interactable = false;

	            this.SpawnDiamondsFromCountToBuy(needDiamondToBuy, this.buyIcon, () =>
	            {
	            }, 0.5f);

                // The energy flight starts 0.35 s after the 0.5 s diamond flight, so the two
                // overlap.
                this.RunAfter(0.35f, () =>
                {
                    this.SpawnEnergyFromBuyToCount(() =>
                    {
                        this.BuyEnergWithDiamondsButton.interactable = true;
                    }, 0.5f);

                });        
            }
            else
            {
                NotificationManager.Instance.HideNotificationTag("notEnoughDiamonds");
                NotificationManager.Instance.DisplayNotification(Translator.Instance.GetText("NOTIFICATION_DIAMONDS_NOT_ENOUGH"), "notEnoughDiamonds");

                BuyDiamondsDialog.Create(CameraUI);
            }            
        }
    }

    void SpawnDiamondsFromCountToBuy(int diffDiamonds,RectTransform targetRect, Action OnEnd, float time)
    {
        // A non-positive amount skips the animation and runs OnEnd straight away.
        if (diffDiamonds > 0)
        {
            // The counter shrinks to 0.75 over 0.25 s, then returns to 1 over 0.5 s.
            DiamondsDisplay.transform.DOScale(0.75f, 0.25f).OnComplete(() =>
            {
                this.DiamondsDisplay.transform.DOScale(1.0f, 0.5f);
            });

            // Diamond spawn
            var diamondSpawnPos = IconSpawner.GetScreenSpacePos(this.CameraUI, this.DiamondsDisplay.transform) + new Vector2(0f,0f);
            var diamondTargetPos = IconSpawner.GetScreenSpacePos(this.CameraUI, targetRect.transform) + new Vector2(0f, 0f);
            // One icon is spawned per ten diamonds, capped at ten. For example, 50 gives 5, 250
            // gives 10 and 9 gives 0.
            var diamondCount = Math.Min(10, diffDiamonds / 10);

            IconSpawner.Instance.SpawnIcon(DiamondIconPrefab, diamondSpawnPos, diamondTargetPos, time, diamondCount, null, () =>
            {
                if (OnEnd != null)
                    OnEnd();
            });           
        }
        else
            if (OnEnd != null)
                OnEnd();
    }

    void SpawnEnergyFromBuyToCount(Action OnEnd, float time) {
        // The method sets the flag itself, so the counter stays frozen until the icon lands.
        this.isFalseData = true;

        var energySpawnPos = IconSpawner.GetScreenSpacePos(this.CameraUI, this.buyIcon.transform);
        var energyTargetPos = IconSpawner.GetScreenSpacePos(this.CameraUI, this.EnergyDisplay.transform);
        var energyCount = 1;

        // In the callback that receives a value, the counter pulses to 1.25, the flag is cleared
        // and updateUI shows the added energy.
        IconSpawner.Instance.SpawnIcon(EnergyIconPrefab, energySpawnPos, energyTargetPos, time, energyCount, (v) => {
            this.EnergyDisplay.transform.DOScale(1.25f, 0.25f).OnComplete(() =>
            {
                this.EnergyDisplay.transform.DOScale(1.0f, 0.5f);
            });

            this.isFalseData = false;
            updateUI();
        }, () => {
            if (OnEnd != null)
                OnEnd();
        });
    }
}
