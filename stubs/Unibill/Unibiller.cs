/*
 * Stand-in for the Unibill plug-in's Unibiller (in-app purchases). Not rebuilt: Initialise reports
 * success on the next frame with the store's items (the inventory in Unibiller.Items: the game's
 * three diamond packs); every purchase is answered unpaid, i.e. onPurchaseFailed fires on the next
 * frame and a purchase never completes.
 */
using System;
using System.Collections.Generic;
using Unibill;
using Unibill.Impl;
using UnityEngine;

public static class Unibiller
{
	/// <summary>Stand-in inventory (the plug-in reads it from its configuration).</summary>
	public static readonly List<PurchasableItem> Items = new List<PurchasableItem> {
		new PurchasableItem("com.ahoygames.diamonds200"),
		new PurchasableItem("com.ahoygames.diamonds1000"),
		new PurchasableItem("com.ahoygames.diamonds5000")
	};

	public static event Action<UnibillState> onBillerReady;
	public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
	public static event Action<PurchasableItem> onPurchaseDeferred;
	public static event Action<PurchaseFailedEvent> onPurchaseFailed;
	public static event Action<PurchasableItem> onPurchaseRefunded;
	public static event Action<bool> onTransactionsRestored;

	public static void Initialise()
	{
		EngineStandIn.RunOnMainThread(() =>
		{
			if (onBillerReady != null)
				onBillerReady(UnibillState.SUCCESS);
		});
	}

	public static PurchasableItem GetPurchasableItemById(string id)
	{
		return Items.Find(item => item.Id == id);
	}

	public static void initiatePurchase(string purchasableId, string developerPayload = "")
	{
		PurchasableItem item = GetPurchasableItemById(purchasableId);
		Debug.LogFormat("Unibill stand-in: purchase of {0} answered unpaid", purchasableId);
		EngineStandIn.RunOnMainThread(() =>
		{
			if (onPurchaseFailed != null)
				onPurchaseFailed(new PurchaseFailedEvent(item,
					item == null ? PurchaseFailureReason.ITEM_UNAVAILABLE : PurchaseFailureReason.BILLING_UNAVAILABLE));
		});
	}

	public static void clearTransactions()
	{
	}
}
