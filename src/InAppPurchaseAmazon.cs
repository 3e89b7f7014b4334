/*
 * Connects the Amazon store SDK's events to the shared InAppPurchase instance: it fetches prices
 * for the ids from GetProductIdsArray, starts purchases by SKU and passes results back. Handlers
 * are hooked up in OnEnable only when the platform is "Amazon". onSdkAvailableEvent marks the SDK
 * online, records test mode and asks for the user id, and StartPurchase refuses to buy until then.
 * A successful receipt goes to PurchaseSuccessful. Because DoConsumeBeforeAdding returns false,
 * that call finalizes at once, and ReportPurchase then sends the token, user id and sandbox flag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using P31RestKit;

public class InAppPurchaseAmazon : InAppPurchaseProvider 
{
    /// <summary>
    /// Set only by onSdkAvailableEvent and never cleared here.
    /// </summary>
    protected bool sdkOnline;
    /// <summary>
    /// Filled by onGetUserIdResponseEvent, so it is null until that response arrives.
    /// </summary>
    protected string amazonUser;
    protected bool isSandboxed;
    /// <summary>
    /// Remembered so purchaseFailedEvent knows which item to grant on an "Already Entitled"
    /// failure.
    /// </summary>
    private StoreItem currentProduct;
    protected List<string> restoredPurchases = new List<string>();


	/// <summary>
	/// Prices are fetched only on the Amazon platform. On any other platform this does nothing.
	/// </summary>
	public override void Init() 
	{
		if("Amazon" == GameConstants.app_platform)
		{
			Debug.Log("InAppPurchaseAmazon - Init, Request product list");
			RequestProductList();
        }
	}
	
	public override void StartPurchase(StoreItem product) 
	{
        currentProduct = product;
        // If the SDK is not yet available, the buyer sees an error dialog and the product list is
        // requested again, so a later try can succeed.
        if (!sdkOnline)
        {
            InAppPurchase.instance.NotifyPurchaseFailed("There was an error contacting the store, try again in a few seconds.", true);
            RequestProductList();
            return;
        }
		// Amazon SKUs are kept in the appleProductId field, the same ids that GetProductIdsArray
		// sends for price lookup.
		AmazonIAP.initiatePurchaseRequest(product.appleProductId);
	}

	public override bool DoConsumeBeforeAdding(StoreItem product) 
	{
		// Returning false makes PurchaseSuccessful call FinalizePurchase immediately instead of
		// waiting for a consume step.
		return false;
	}
	
	public override void ReportPurchase(Dictionary<String,int> productValues, StoreItem product, string receipt, string signedData)
	{
        
        // The price is the cached display string and is empty if prices never arrived.
        YerdyPurchase updatedPurchase = new YerdyPurchaseAmazon(
                product.appleProductId, 
                InAppPurchase.instance.GetPrice(product), 
                receipt,
                amazonUser,
                isSandboxed
        );

        Yerdy.PurchasedInApp(updatedPurchase, productValues);
    }
	
	public override void RequestProductList()
	{
		Debug.Log("InAppPurchaseAmazon - RequestProductList");
		AmazonIAP.initiateItemDataRequest( InAppPurchase.instance.GetProductIdsArray() );
	}

	void itemDataRequestFailedEvent()
	{
		Debug.Log("InAppPurchaseAmazon - itemDataRequestFailedEvent");
		InAppPurchase.instance.NotifyPriceUpdateFailed();
	}
	
	void itemDataRequestFinishedEvent( List<string> unavailableSkus, List<AmazonItem> availableItems )
	{
		Debug.Log("InAppPurchaseAmazon - itemDataRequestFinishedEvent");

		if(availableItems == null) {
			Debug.Log ("InAppPurchaseAmazon - available items came back as null!");
		} else {
			Debug.Log("InAppPurchaseAmazon - available items count: " + availableItems.Count);
		}
		// The map is rebuilt on each response, so any SKU missing from availableItems loses its
		// price.
		InAppPurchase.instance.productToPrice.Clear();
		if(availableItems != null)
		{
			foreach( AmazonItem item in availableItems )
			{
				Debug.Log("InAppPurchaseAmazon - received item " + item.title + ", price: " + item.price);
				string price = item.price;
				InAppPurchase.instance.productToPrice.Add(ForAmazonSku(item.sku), price);
			}
		}
		InAppPurchase.instance.NotifyPriceUpdateDelegates();
	}
	
	void purchaseFailedEvent( string reason )
	{
		Debug.Log("InAppPurchaseAmazon - purchaseFailedEvent: " + reason);
		// An item the account already owns is granted as a restored purchase and reported as a
		// success rather than a failure.
		if (reason.Contains("Already Entitled")) {
			InventoryManager.instance.PurchaseItem(currentProduct, InventoryManager.PurchaseType.RestoredPurchase);
			InAppPurchase.instance.NotifyPurchaseSuccess();
		} else {
			InAppPurchase.instance.NotifyPurchaseFailed(reason);
		}
	}

	void purchaseSuccessfulEvent( AmazonReceipt receipt )
    {
        Debug.Log("InAppPurchaseAmazon - purchaseSuccessfulEvent");
        // The receipt token serves as the receipt, and no signed data exists on this store.
        InAppPurchase.instance.PurchaseSuccessful(ForAmazonSku(receipt.sku), receipt.token, null);
	}

    void onSdkAvailableEvent(bool isTestMode)
    {
        Debug.Log("InAppPurchaseAmazon - onSdkAvailableEvent: testmode = " + isTestMode);
        sdkOnline = true;
        UtilScript.Log("onSdkAvailableEvent. isTestMode: " + isTestMode);
        isSandboxed = isTestMode;

        AmazonIAP.initiateGetUserIdRequest();
    }

    void onGetUserIdResponseEvent(string userId)
    {
        Debug.Log("InAppPurchaseAmazon - onGetUserIdResponseEvent: userId = " + userId);
        amazonUser = userId;
    }

    void purchaseUpdatesRequestSuccessfulEvent(List<string> revokedSkuList, List<AmazonReceipt> purchaseReceiptList )
	{
		Debug.Log("InAppPurchaseAmazon - purchaseUpdatesRequestSuccessfulEvent");
        // Each successful response replaces the list. It does not add to it.
        restoredPurchases.Clear();
        foreach (AmazonReceipt ar in purchaseReceiptList)
        {
            Debug.Log("purchaseUpdatesRequestSuccessfulEvent:" + ar.sku);
            restoredPurchases.Add(ar.sku);
        }
	}
	
	void purchaseUpdatesRequestFailedEvent()
	{
		Debug.Log("InAppPurchaseAmazon - purchaseUpdatesRequestFailedEvent");
	}

    public List<string> GetRestoredPurchaseList()
    {
        Debug.Log("InAppPurchaseAmazon - GetRestoredPurchaseList");

        // This returns the live list, which the next updates response will clear and refill.
        return restoredPurchases;
    }

	/// <summary>
	/// Finds the StoreItem whose appleProductId equals the SKU. It logs an error and returns null
	/// when none matches.
	/// </summary>
	private StoreItem ForAmazonSku(string sku)
	{
		foreach (StoreItem item in StoreManager.instance.GetStoreItems())
		{
			if (item.appleProductId == sku) {
				return item;
			}
		}
		Debug.LogError("OH NO, AMAZON SKU " + sku + " DOESN'T HAVE MATCHING STORE ITEM!");
		return null;
	}
	
	/// <summary>
	/// Subscribing and unsubscribing use the same platform check, so every handler added here is
	/// removed in OnDisable.
	/// </summary>
	void OnEnable()
	{
		if("Amazon" == GameConstants.app_platform)
		{
			AmazonIAPManager.itemDataRequestFailedEvent += itemDataRequestFailedEvent;
			AmazonIAPManager.itemDataRequestFinishedEvent += itemDataRequestFinishedEvent;
			AmazonIAPManager.purchaseFailedEvent += purchaseFailedEvent;
			AmazonIAPManager.purchaseSuccessfulEvent += purchaseSuccessfulEvent;
            AmazonIAPManager.onSdkAvailableEvent += onSdkAvailableEvent;
            AmazonIAPManager.onGetUserIdResponseEvent += onGetUserIdResponseEvent;
            AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent += purchaseUpdatesRequestSuccessfulEvent;
			AmazonIAPManager.purchaseUpdatesRequestFailedEvent += purchaseUpdatesRequestFailedEvent;
		}
	}
	
	void OnDisable()
	{
		if("Amazon" == GameConstants.app_platform)
		{
			AmazonIAPManager.itemDataRequestFailedEvent -= itemDataRequestFailedEvent;
			AmazonIAPManager.itemDataRequestFinishedEvent -= itemDataRequestFinishedEvent;
			AmazonIAPManager.purchaseFailedEvent -= purchaseFailedEvent;
			AmazonIAPManager.purchaseSuccessfulEvent -= purchaseSuccessfulEvent;
            AmazonIAPManager.onSdkAvailableEvent -= onSdkAvailableEvent;
            AmazonIAPManager.onGetUserIdResponseEvent -= onGetUserIdResponseEvent;
            AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent -= purchaseUpdatesRequestSuccessfulEvent;
			AmazonIAPManager.purchaseUpdatesRequestFailedEvent -= purchaseUpdatesRequestFailedEvent;
		}
	}
}
