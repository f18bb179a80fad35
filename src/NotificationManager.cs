using UnityEngine;
using Garvetra.Unity;
using Garvetra.Unity.Localization;
using System.Collections.Generic;
using Language = Garvetra.Unity.Localization.Translator;

public class NotificationManager : GarvetraBehaviourSingleton<NotificationManager>
{
	
	private NotificationPopup notificationPopup;

	private Notification notification;
	private List<NotificationData> notificationsQueue = new List<NotificationData>(5);

	#region Monobehavior

	private void Start()
	{
        Online.SyncManager.Instance.OnSyncStateChanged += Instance_OnSyncStateChanged;
        IAP.PurchaseStore.Instance.OnPurchaseComplete += this.Instance_OnPurchaseComplete;
        IAP.PurchaseStore.Instance.OnPurchaseDeferred += this.Instance_OnPurchaseDeferred;
        IAP.PurchaseStore.Instance.OnPurchaseFailed += this.Instance_OnPurchaseFailed;
        IAP.PurchaseStore.Instance.OnPurchaseRefunded += this.Instance_OnPurchaseRefunded;
        IAP.PurchaseStore.Instance.OnTransactionsRestored += this.Instance_OnTransactionsRestored;
    }
    #endregion

    #region Callbacks
    private void Instance_OnTransactionsRestored()
    {
        this.DisplayNotification(Language.T("NOTIFICATION_IAP_RESTORED"));
    }

    private void Instance_OnPurchaseRefunded()
    {
        this.DisplayNotification(Language.T("NOTIFICATION_IAP_REFUNDED"));
    }

    private void Instance_OnPurchaseFailed()
    {
        this.DisplayNotification(Language.T("NOTIFICATION_IAP_FAILED"));
    }

    private void Instance_OnPurchaseDeferred()
    {
        this.DisplayNotification(Language.T("NOTIFICATION_IAP_DEFFERED"));
    }

    private void Instance_OnPurchaseComplete(string itemId, int purchasedDiamonds)
    {
        if (purchasedDiamonds > 0)
        {
            this.DisplayNotification(Language.T("NOTIFICATION_IAP_COMPLETE", purchasedDiamonds));
        }
    }

    private void Instance_OnSyncStateChanged(Online.SyncManager.SyncStateEnum newState, Online.SyncManager.SyncStateEnum prevState)
    {
        if (newState == Online.SyncManager.SyncStateEnum.IN_PROGRESS)
        {
            Debug.Log("Sync in progress..");
        }
        else if (newState == Online.SyncManager.SyncStateEnum.DONE_IDLE)
        {
            Debug.Log("Sync done!");
        }
        else 
        {
            Debug.Log("Sync none.");
        }
    }
    #endregion

    private NotificationPopup InstantiatePopup()
    {
        NotificationPopup popup = ((GameObject)Instantiate(Resources.Load("Notifications/NotificationPopup"))).GetComponent<NotificationPopup>();
        return popup;
    }

    #region Instantiate
    /// <summary>
    /// Instantiates the notifications at the scene.
    /// </summary>
    /// <returns>The notification.</returns>
    private Notification InstantiateNotification()
    {
        Notification notificaiton = ((GameObject)Instantiate(Resources.Load("Notifications/Notification"))).GetComponent<Notification>();
        notificaiton.OnComplete += notification_OnComplete;
        return notificaiton;
    }

    /// <summary>
    /// Notification complete callback.
    /// This is mostly to display the next message of the queue.
    /// </summary>
    private void notification_OnComplete()
    {
        if (this.notificationsQueue.Count > 0)
        {
            NotificationData data = this.notificationsQueue[0];
            this.notificationsQueue.RemoveAt(0);

            // Only overlap the message if there ares more messages in the queue
            // We don't really want to overlap the last message with another.
            float displayTime = this.notificationsQueue.Count > 0 ? data.displayTime * 0.7f : data.displayTime;
            this.notification.Tag = data.tag;
            this.notification.Notify(data.text, displayTime);
        }
        else
        {
            Destroy(this.notification.gameObject);
            this.notification = null;
        }
    }

    /// <summary>
    /// Displays the notification.
    /// </summary>
    /// <param name="text">The notification text.</param>
    /// <param name="tag">Optional: If informed it can be used to hide the notification later on.</param>
    public void DisplayNotification(string text, string tag = null)
    {
        NotificationData data = new NotificationData(text, tag);

        if (this.notification == null)
        {
            this.notification = InstantiateNotification();
            this.notification.Tag = data.tag;
            this.notification.Notify(data.text, data.displayTime);
        }
        else
        {
            this.notificationsQueue.Add(data);
        }
    }

    /// <summary>
    /// Hides all notifications popups.
    /// It won't just skip the notification if there are others in the queue but
    /// it will kill everything.
    /// </summary>
    public void HideAllNotifications()
    {
        this.notificationsQueue.Clear();
        if (this.notification != null)
        {
            this.notification.ForceComplete();
        }
    }

    /// <summary>
    /// Hide all notifications with the desired tag.
    /// </summary>
    /// <param name="tag">The notification tag.</param>
    /// <param name="clearAllScheduled">If set to <c>true</c> then it will remove
    /// all notifications in the queue scheduled to be played with the tag.</param>
    public void HideNotificationTag(string tag, bool clearAllScheduled = false)
    {
        if (clearAllScheduled)
        {
            for (int i = this.notificationsQueue.Count - 1; i >= 0; i--)
            {
                if (this.notificationsQueue[i].tag == tag)
                {
                    this.notificationsQueue.RemoveAt(i);
                }
            }
        }

        if (this.notification != null && this.notification.Tag == tag)
        {
            this.notification.ForceComplete();
        }
    }

    public void DisplayPopup(string text)
    {
        if (notificationPopup == null)
            notificationPopup = InstantiatePopup();

        notificationPopup.Setup(text);
        notificationPopup.FadeIn();
    }
    #endregion

    #region Inner types
    private struct NotificationData
    {
        public string text;
        public string tag;
        public float displayTime;

        public NotificationData(string text, string tag)
        {
            this.text = text;
            this.tag = tag;
            this.displayTime = 1.5f + (text.Length * 0.05f);
        }
    }
    #endregion
}
