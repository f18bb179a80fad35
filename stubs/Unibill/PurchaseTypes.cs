/*
 * Stand-in for the Unibill plug-in's item and event types: PurchasableItem, PurchaseEvent,
 * PurchaseFailedEvent with its PurchaseFailureReason (namespace Unibill) and UnibillState
 * (namespace Unibill.Impl).
 */
namespace Unibill
{
	public class PurchasableItem
	{
		public string Id { get; private set; }
		public string LocalId { get; private set; }
		public string localizedPriceString { get; set; }
		public string localizedTitle { get; set; }

		public PurchasableItem(string id)
		{
			Id = id;
			LocalId = id;
			localizedPriceString = "-";
			localizedTitle = id;
		}
	}

	public class PurchaseEvent
	{
		public PurchasableItem PurchasedItem { get; private set; }
		public bool IsNewPurchase { get; private set; }
		public string Receipt { get; private set; }
		public string TransactionId { get; private set; }

		public PurchaseEvent(PurchasableItem purchasedItem, bool isNewPurchase, string receipt, string transactionId)
		{
			PurchasedItem = purchasedItem;
			IsNewPurchase = isNewPurchase;
			Receipt = receipt;
			TransactionId = transactionId;
		}
	}

	public enum PurchaseFailureReason
	{
		BILLING_UNAVAILABLE,
		ITEM_UNAVAILABLE
	}

	public class PurchaseFailedEvent
	{
		public PurchasableItem PurchasedItem { get; private set; }
		public PurchaseFailureReason Reason { get; private set; }

		public PurchaseFailedEvent(PurchasableItem purchasedItem, PurchaseFailureReason reason)
		{
			PurchasedItem = purchasedItem;
			Reason = reason;
		}
	}
}

namespace Unibill.Impl
{
	public enum UnibillState
	{
		SUCCESS,
		SUCCESS_WITH_ERRORS,
		CRITICAL_ERROR
	}
}
