/*
 * Shows three diamond packs with their store prices and amounts, starts a purchase for the pressed
 * pack, and offers a rewarded video worth 10 diamonds. Create loads the prefab from Resources,
 * gives it the UI camera and fades it in. Awake fills the labels and subscribes to the store's
 * purchase event and the game data's change event, and OnDestroy removes both subscriptions. When
 * a purchase completes, the counter is set back to the pre-purchase total and counts up as icons
 * fly from the pack's button to positionHelper. While that runs, isFalseData stops updateUI and
 * the buy buttons.
 */
using Garvetra.Unity;
using Garvetra.Unity.Localization;
using DG.Tweening;
using GameData_ns;
using IAP;
using System;
using UnityEngine;
using UnityEngine.UI;

public class BuyDiamondsDialog : DialogBase
{
    public Text FirstBuyCost;
    public Text SecondBuyCost;
    public Text ThirdBuyCost;
    public Text FirstBuyDiamonds;
    public Text SecondBuyDiamonds;
    public Text ThirdBuyDiamonds;
    public Text DiamondsCount;

    public RectTransform button1;
    public RectTransform button2;
    public RectTransform button3;

    public RectTransform positionHelper;

    public GameObject DiamondIconPrefab;

    private bool isFalseData;

    public static void Create(Camera cameraUI)
    {
        GameObject prefab = Resources.Load<GameObject>("BuyDiamondsDialog");

        GameObject go = Instantiate(prefab);

        BuyDiamondsDialog dialog = go.GetComponent<BuyDiamondsDialog>();

        // CameraUI is later used by SpawnDiamondsFromGameToUI to turn the buttons and
        // positionHelper into screen positions.
        dialog.SetCamera(cameraUI);

        dialog.FadeIn(null);
    }

    protected override void Awake()
    {
        base.Awake();

        // Row order is fixed: first is the 5000 product, second 1000, third 200, matching button1
        // to button3 and UI_FirstBuy to UI_ThirdBuy.
        this.FirstBuyCost.text = PurchaseStore.Instance.GetLocalizedPrice("com.ahoygames.diamonds5000");
        this.SecondBuyCost.text = PurchaseStore.Instance.GetLocalizedPrice("com.ahoygames.diamonds1000");
        this.ThirdBuyCost.text = PurchaseStore.Instance.GetLocalizedPrice("com.ahoygames.diamonds200");

        this.FirstBuyDiamonds.text = PurchaseStore.Instance.GetDiamonds("com.ahoygames.diamonds5000").ToString();
        this.SecondBuyDiamonds.text = PurchaseStore.Instance.GetDiamonds("com.ahoygames.diamonds1000").ToString();
        this.ThirdBuyDiamonds.text = PurchaseStore.Instance.GetDiamonds("com.ahoygames.diamonds200").ToString();
        

        PurchaseStore.Instance.OnPurchaseComplete += purchaseStore_OnPurchaseComplete;
        GameDataService.Instance.OnDataChanged += this.updateUI;

        // Fetched up front so that UI_WatchVideo has a rewarded video ready to show.
        HeyzapAds.Instance.FetchRewarded();

        // Fills DiamondsCount once with the current total, because no change event has fired yet.
        this.updateUI(GameDataService.DataChangedReason.ALL);
    }

    void OnDestroy()
    {
        // Each service is checked for null before unsubscribing, so the dialog can be destroyed
        // whether or not they still exist.
        if (GameDataService.Instance != null)
        {
            GameDataService.Instance.OnDataChanged -= this.updateUI;
        }

        if (PurchaseStore.Instance != null)
        {
            PurchaseStore.Instance.OnPurchaseComplete -= purchaseStore_OnPurchaseComplete;
        }
    }

    private void updateUI(GameDataService.DataChangedReason reason)
    {
        if (reason == GameDataService.DataChangedReason.DIAMOND_CHANGE || reason == GameDataService.DataChangedReason.ALL)
        {
            // During the fly-in, DiamondsCount holds a computed running value. Returning here
            // keeps a data change from jumping the counter to the final total early. The end
            // callback clears the flag and refreshes.
            if(isFalseData)
            {
                return;
            }
            
            this.DiamondsCount.text = GameDataService.Data.Diamonds.ToString();
        }
    }

    /// <summary>
    /// Picks the button that the icons start from. Unknown item ids do nothing.
    /// </summary>
    void purchaseStore_OnPurchaseComplete(string itemId, int purchasedDiamonds)
    {
        if (itemId == "com.ahoygames.diamonds5000")
        {
            SpawnDiamondsFromGameToUI(purchasedDiamonds, button1, null, 2f);
        }
        else if (itemId == "com.ahoygames.diamonds1000")
        {
            SpawnDiamondsFromGameToUI(purchasedDiamonds, button2, null, 2f);
        }
        else if (itemId == "com.ahoygames.diamonds200")
        {
            SpawnDiamondsFromGameToUI(purchasedDiamonds, button3, null, 2f);
        }
    }

    public void UI_FirstBuy()
    {
        // Purchases are ignored until the current fly-in animation finishes.
        if (isFalseData)
        {
            return;
        }

        string itemId = "com.ahoygames.diamonds5000";
        PurchaseStore.Instance.Purchase(itemId);
    }

    public void UI_SecondBuy()
    {
        if (isFalseData)
        {
            return;
        }

        string itemId = "com.ahoygames.diamonds1000";
        PurchaseStore.Instance.Purchase(itemId);
    }

    public void UI_ThirdBuy()
    {
        if (isFalseData)
        {
            return;
        }

        string itemId = "com.ahoygames.diamonds200";
        PurchaseStore.Instance.Purchase(itemId);
    }

    public void UI_WatchVideo()
    {
        // The first callback runs when the video is skipped and only notifies. The second runs on
        // completion and grants the diamonds.
        HeyzapAds.Instance.ShowRewarded(
            () => {
                string notificationText = Translator.Instance.GetText("NOTIFICATION_VIDEO_SKIPPED");
                NotificationManager.Instance.DisplayNotification(notificationText, null);
            }, 
            () => {
                // The same amount is shown and granted.
                int amount = 10;
                string notificationText = Translator.T("DIAMONDSDIALOG_WATCH_VIDEO_COMPLETE", amount);
                NotificationManager.Instance.DisplayNotification(notificationText, null);

                GameDataService.Instance.EarnedExtraDiamonds(amount);
            }
        );
    }

    private void SpawnDiamondsFromGameToUI(int diffDiamonds, RectTransform sourceRect, Action OnEnd, float time)
    {
        if (diffDiamonds > 0)
        {
            // Show the amount of diamonds before the purchase

            isFalseData = true;
            // Assumes Data.Diamonds already includes the purchased amount. For example, 1200 now
            // minus 1000 bought gives 200 as the starting display.
            var initialDiamonds = GameDataService.Data.Diamonds - diffDiamonds;
            this.DiamondsCount.text = initialDiamonds.ToString();

            // Destination of the icons
            var playerScreenSpace = IconSpawner.GetScreenSpacePos(this.CameraUI, this.positionHelper);

            // Origin of the icons
            var sourceScreenSpace = IconSpawner.GetScreenSpacePos(this.CameraUI, sourceRect);

            // One icon per 10 diamonds, capped at 15. For example, 200 gives 20, which is capped
            // to 15, and 90 gives 9.
            var iconCount = Math.Min(15, diffDiamonds / 10);
            float currentDiamondDiff = 0;
            

            IconSpawner.Instance.SpawnIcon(DiamondIconPrefab, sourceScreenSpace, playerScreenSpace, time, iconCount, v =>
            {
                // Each arriving icon adds an equal share. For example, 200 over 15 icons adds
                // about 13.33, so the label shows start+13, start+26, and so on. Truncation may
                // leave it short until the end callback.
                currentDiamondDiff += (float)diffDiamonds / iconCount;
                this.DiamondsCount.text = (initialDiamonds + (int)currentDiamondDiff).ToString();

                // Pulses the counter up to 1.25 over half of one icon's share of SpawnTime, then
                // back to 1 over the other half.
                this.DiamondsCount.transform.DOScale(1.25f, IconSpawner.Instance.SpawnTime / iconCount / 2).OnComplete(
                    () =>
                    {
                        this.DiamondsCount.transform.DOScale(1, IconSpawner.Instance.SpawnTime / iconCount / 2);
                    });

            }, () =>
            {
                // Always call payout event
                if (OnEnd != null)
                {
                    OnEnd();
                }
                // Cleared before updateUI so that the real total replaces the animated value and
                // corrects any rounding gap.
                isFalseData = false;
                this.updateUI(GameDataService.DataChangedReason.ALL);

                this.DiamondsCount.transform.DOScale(1, IconSpawner.Instance.SpawnTime / iconCount / 2);

            });
        }
        else
        {
            // Always call payout event
            if (OnEnd != null)
            {
                OnEnd();
            }
        }


    }
}
