/*
 * Wraps Unibill in-app billing for three diamond packs behind a lazily created single instance.
 * Creating the instance subscribes to the Unibiller events and starts the biller. Purchase only
 * starts a transaction, and the outcome comes back through the Unibill handlers. A new completed
 * purchase has its receipt passed to the verificator, and only on success does processPurchase
 * credit diamonds to GameDataService and raise OnPurchaseComplete. Deferred, failed, refunded and
 * restore results are forwarded as parameterless events.
 */
using System;
using System.Collections.Generic;
using Unibill;
using Unibill.Impl;
using UnityEngine;
using GameData_ns;

namespace IAP
{
    public class PurchaseStore
    {
        public const string Item_Diamonds200 = "com.ahoygames.diamonds200";
        public const string Item_Diamonds1000 = "com.ahoygames.diamonds1000";
        public const string Item_Diamonds5000 = "com.ahoygames.diamonds5000";

        IReceiptVerificator receiptVerificator;
        static PurchaseStore m_Instance;
        /// <summary>
        /// Product ids that processPurchase accepts. The constructor fills it once with the three
        /// constants above.
        /// </summary>
        List<string> knownItems;

        public event Action OnPurchaseDeferred;
        public event Action OnPurchaseFailed;
        public event Action OnTransactionsRestored;
        public event Action OnPurchaseRefunded;

        public event OnPurchaseCompleteHandler OnPurchaseComplete;
        public delegate void OnPurchaseCompleteHandler(string itemId, int purchasedDiamonds);
        /// <summary>
        /// Shared no-op handler that OnPurchaseComplete starts from. Because of it, processPurchase
        /// can raise the event without a null check even when nobody has subscribed.
        /// </summary>
        static OnPurchaseCompleteHandler s_OnPurchaseComplete = (itemId, diamonds) => { };

        PurchaseStore()
        {
            receiptVerificator = new ReceiptVerificatorDummy();

            knownItems = new List<string>(10);
            OnPurchaseComplete = s_OnPurchaseComplete;

            knownItems.Add(Item_Diamonds200);            
            knownItems.Add(Item_Diamonds1000);            
            knownItems.Add(Item_Diamonds5000);            

            // Handlers are attached before Unibiller.Initialise so that results raised during
            // initialisation reach them. This runs once, because the constructor is only called
            // from Initialize while m_Instance is null.
            Unibiller.onBillerReady += Unibiller_onBillerReady;
            Unibiller.onPurchaseCompleteEvent += Unibiller_onPurchaseCompleteEvent;
            Unibiller.onPurchaseDeferred += Unibiller_onPurchaseDeferred;
            Unibiller.onPurchaseFailed += Unibiller_onPurchaseFailed;
            Unibiller.onPurchaseRefunded += Unibiller_onPurchaseRefunded;
            Unibiller.onTransactionsRestored += Unibiller_onTransactionsRestored;
            Unibiller.Initialise();
        }


        public static PurchaseStore Instance
        {
            // Every access goes through Initialize, so the first read creates the store and later
            // reads return the same object.
            get { Initialize(); return m_Instance; }
        }

        /// <summary>
        /// Can be called ahead of first use so that the biller starts initialising early.
        /// </summary>
        public static void Initialize()
        {
            if (m_Instance == null)
                m_Instance = new PurchaseStore();
        }

        /// <summary>
        /// Returns a localized price string.
        /// </summary>        
        public string GetLocalizedPrice(string itemId)
        {
            string localized = Unibiller.GetPurchasableItemById(itemId).localizedPriceString;

            return localized;
        }

        public int GetDiamonds(string itemId)
        {
            // Maps a product id to its diamond count. Any other id, including null, falls to the
            // default and yields 0.
            switch (itemId)
            {
                case Item_Diamonds200:
                    return 200;
                case Item_Diamonds1000:
                    return 1000;
                case Item_Diamonds5000:
                    return 5000;
                default:
                    return 0;
            }
        }


        /// <summary>
        /// Take purchase of an item.
        /// </summary>
        public void Purchase(string itemId)
        {
            // Nothing is returned here. Success or failure arrives later through the Unibiller
            // events subscribed in the constructor.
            Unibiller.initiatePurchase(itemId, string.Empty);
        }


        #region Unibill events
        void Unibiller_onTransactionsRestored(bool obj)
        {
            if (OnTransactionsRestored != null)
                OnTransactionsRestored();
        }

        void Unibiller_onPurchaseRefunded(PurchasableItem obj)
        {
            if (OnPurchaseRefunded != null)
                OnPurchaseRefunded();
        }

        void Unibiller_onPurchaseFailed(Unibill.PurchaseFailedEvent obj)
        {
            Debug.LogErrorFormat("Purchase failed: {0}", obj.Reason);

            if (OnPurchaseFailed != null)
                OnPurchaseFailed();
        }

        void Unibiller_onPurchaseDeferred(PurchasableItem obj)
        {
            if (OnPurchaseDeferred != null)
                OnPurchaseDeferred();
        }

        
        void processPurchase(Unibill.PurchaseEvent item)
        {
            string itemId = item.PurchasedItem.Id;
            // Ids outside knownItems are logged and dropped, so they get neither diamonds nor an
            // OnPurchaseComplete event.
            if (!knownItems.Contains(itemId))
            {
                Debug.LogErrorFormat("Unknown purchase item: {0}", item.PurchasedItem.Id);
                return;
            }

            // For example, Item_Diamonds1000 gives 1000, which is credited and then reported with
            // the id. A count of 0 skips the credit but still raises the event.
            int purchasedDiamonds = GetDiamonds(itemId);
            if (purchasedDiamonds > 0)
                GameDataService.Instance.PurchasedDiamonds(purchasedDiamonds);
            OnPurchaseComplete(itemId, purchasedDiamonds);
        }


        // Invoked on purchase completion.
        void Unibiller_onPurchaseCompleteEvent(Unibill.PurchaseEvent item)
        {
            // Purchases that are not new are only logged and never reach processPurchase, so they
            // credit no diamonds again.
            if (!item.IsNewPurchase)
            {
                Debug.LogFormat("Completed an old purchase: {0} - {1}", item.TransactionId, item.PurchasedItem.Id);
                return;
            }
            Debug.LogFormat("Completed a purchase: {0} - {1}", item.TransactionId, item.PurchasedItem.Id);

            // Diamonds are granted only from the success callback. On a ReceiptFakeException the
            // transactions are cleared, and any other exception is only logged.
            receiptVerificator.VerifyReceipt(item.Receipt, item.PurchasedItem.LocalId,
                () => processPurchase(item),
                (ex) =>
                {
                    if (ex is ReceiptFakeException)
                    {
                        //not clearing the transaction here causes an exception if this item is tried to purchase again.
                        Unibiller.clearTransactions();
                    }
                    else
                    {
                        Debug.LogException(ex);
                    }
                });
        }

        // Invoked on billing result.
        void Unibiller_onBillerReady(UnibillState state)
        {
            if (state == UnibillState.SUCCESS)
                Debug.LogFormat("IAP: Biller ready: {0}", state);
            else
                Debug.LogErrorFormat("IAP: Biller ERRORS: {0}", state);
        }
        #endregion
    }
}
