// Stand-in for the Prime31 Amazon In-App Purchasing plugin: AmazonIAP, AmazonIAPManager events, AmazonItem,
// AmazonReceipt. The SDK reports itself available (not sandbox) to each listener as it registers, item data comes back
// for every asked sku, and every purchase answers "not paid" (purchaseFailedEvent "FAILED", as Amazon reports a cancelled
// purchase). Events arrive on the next frame (EngineHost.Post).
using System;
using System.Collections.Generic;
using UnityEngine;

public class AmazonItem
{
	public string sku;
	public string title;
	public string price;
}

public class AmazonReceipt
{
	public string sku;
	public string token;
}

public static class AmazonIAP
{
	public const string userId = "local-test-user";

	public static void initiateItemDataRequest(string[] skus)
	{
		List<AmazonItem> items = new List<AmazonItem>();
		foreach (string sku in skus)
			items.Add(new AmazonItem { sku = sku, title = sku, price = "$0.99" });
		EngineHost.Post(() => AmazonIAPManager.OnItemDataRequestFinished(new List<string>(), items));
	}

	public static void initiateGetUserIdRequest()
	{
		EngineHost.Post(() => AmazonIAPManager.OnGetUserIdResponse(userId));
	}

	public static void initiatePurchaseRequest(string sku)
	{
		EngineHost.Post(() => AmazonIAPManager.OnPurchaseFailed("FAILED"));
	}
}

public static class AmazonIAPManager
{
	static Action<bool> sdkAvailable;
	/// <summary>A listener that registers is told, a frame later, that the SDK is available (live, not sandbox).</summary>
	public static event Action<bool> onSdkAvailableEvent
	{
		add
		{
			sdkAvailable += value;
			EngineHost.Post(() => { if (sdkAvailable != null && Array.IndexOf(sdkAvailable.GetInvocationList(), value) >= 0) value(false); });
		}
		remove { sdkAvailable -= value; }
	}
	public static event Action<string> onGetUserIdResponseEvent;
	public static event Action<List<string>, List<AmazonItem>> itemDataRequestFinishedEvent;
	public static event Action itemDataRequestFailedEvent;
	public static event Action<AmazonReceipt> purchaseSuccessfulEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<List<string>, List<AmazonReceipt>> purchaseUpdatesRequestSuccessfulEvent;
	public static event Action purchaseUpdatesRequestFailedEvent;

	internal static void OnGetUserIdResponse(string userId) { onGetUserIdResponseEvent?.Invoke(userId); }
	internal static void OnItemDataRequestFinished(List<string> unavailableSkus, List<AmazonItem> items) { itemDataRequestFinishedEvent?.Invoke(unavailableSkus, items); }
	internal static void OnPurchaseFailed(string reason) { purchaseFailedEvent?.Invoke(reason); }
}
