/*
 * Google Play billing provider built on GoogleIAB events. InitGoogle starts the SDK and a
 * 15-second timeout. Billing support triggers an inventory query, whose success grants unfinished
 * purchases, consumes leftover consumables, records prices and marks products loaded.
 * StartPurchase only buys once products are loaded and no other call is pending. Purchase and
 * consume results come back through handlers subscribed in OnEnable, and asyncCallInProgress is
 * the shared busy flag that most calls set and most result handlers clear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class InAppPurchaseGoogle : InAppPurchaseProvider
{
	/// <summary>
	/// googleIniting stays true from InitGoogle until billing is refused or the inventory query
	/// finishes; googleInited becomes true only after a successful inventory query.
	/// </summary>
	private bool googleIniting;
	private bool googleInited;
	private bool _asyncCallInProgress;
	protected bool productsLoaded;
	protected bool sdkOnline;
	protected bool isSandboxed;
	private bool queryingInventory;
	/// <summary>
	/// Busy flag that blocks InitGoogle and StartPurchase; each change is logged.
	/// </summary>
	private bool asyncCallInProgress
	{
		get
		{
			return this._asyncCallInProgress;
		}
		set
		{
			this._asyncCallInProgress = value;
			UnityEngine.Debug.Log("asyncCallInProgress=" + value.ToString());
		}
	}
	public virtual bool InitOnAwake()
	{
		return false;
	}
	public override void Init()
	{
		// Only the Google platform initialises billing; on other platforms Init does nothing.
		if ("Google" == GameConstants.app_platform)
		{
			this.InitGoogle();
		}
	}
	public bool IsIniting()
	{
		return this.googleIniting;
	}
	public override void StartPurchase(StoreItem product)
	{
		// Before prices are known, the purchase is refused and initialisation is retried;
		// InitGoogle skips that retry while an init or any other call is pending.
		if (!this.productsLoaded)
		{
			InAppPurchase.instance.NotifyPurchaseFailed("Contacting store to refresh product list, try again in a few seconds.", true);
			this.InitGoogle();
		}
		else if (this.asyncCallInProgress)
		{
			InAppPurchase.instance.NotifyPurchaseFailed("Waiting for store refresh to finish, try again in a few seconds.", true);
		}
		else if (this.isSandboxed)
		{
			// The sandbox path ignores product and calls the SDK's test purchase instead.
			GoogleIAB.testPurchaseProduct();
		}
		else
		{
			UtilScript.Log("InAppPurchaseGoogle StartPurchase - purchaseProduct " + product.googleProductId);
			// Set before the SDK call, so a second purchase is refused until a success, failure or
			// verification handler clears it.
			this.asyncCallInProgress = true;
			GoogleIAB.purchaseProduct(product.googleProductId);
		}
	}
	public override bool DoConsumeBeforeAdding(StoreItem product)
	{
		// Consumables get a consume call first and the method returns true;
		// googleConsumeSuccessful then calls FinalizePurchase.
		if (product is ConsumableItem)
		{
			this.asyncCallInProgress = true;
			UtilScript.Log("InAppPurchaseGoogle call consumeProduct:" + product.googleProductId);
			GoogleIAB.consumeProduct(product.googleProductId);
			return true;
		}
		return false;
	}
	public override void ReportPurchase(Dictionary<string, int> productValues, StoreItem product, string receipt, string signedData)
	{
		Debug.Log("receipt: " + receipt);
		Debug.Log("signedData: " + signedData);
		// The receipt, signed data, sandbox status and the price stored in InAppPurchase go into a
		// YerdyPurchaseGoogle record reported to Yerdy.
		YerdyPurchase yerdyPurchase = new YerdyPurchaseGoogle(product.googleProductId, InAppPurchase.instance.GetPrice(product), receipt, signedData, this.isSandboxed);
		Yerdy.PurchasedInApp(yerdyPurchase, productValues);
	}
	public override bool CanMakePurchase()
	{
		return this.googleInited && this.productsLoaded;
	}
	private void googleVerifiedEvent(string signedData, string signature)
	{
		this.asyncCallInProgress = false;
		UtilScript.Log("InAppPurchaseGoogle google verified:" + signedData);
	}
	/// <summary>
	/// Linear search by googleProductId that returns the first match, or logs an error and returns
	/// null when nothing matches.
	/// </summary>
	private StoreItem ForGoogleId(string googleId)
	{
		foreach (StoreItem current in StoreManager.instance.GetStoreItems())
		{
			if (current.googleProductId == googleId)
			{
				return current;
			}
		}
		Debug.LogError("InAppPurchaseGoogle OH NO, GOOGLE ID " + googleId + " DOESN'T HAVE MATCHING STORE ITEM!");
		return null;
	}
	private void googlePurchaseSuccessful(GooglePurchase googlePurchase)
	{
		this.asyncCallInProgress = false;
		UtilScript.Log("InAppPurchaseGoogle google successful:" + googlePurchase.productId);
		InAppPurchase.instance.PurchaseSuccessful(this.ForGoogleId(googlePurchase.productId), googlePurchase.signature, googlePurchase.originalJson);
	}
	private void googleConsumeSuccessful(GooglePurchase googlePurchase)
	{
		this.asyncCallInProgress = false;
		UtilScript.Log("InAppPurchaseGoogle google consume successful:" + googlePurchase.productId);
		// Cleared on consume success and on failure alike, so the flag never stays set after a
		// consume result.
		GoogleIAB.consumingSomething = false;
		StoreItem androidInAppProduct = StoreManager.instance.GetAndroidInAppProduct(googlePurchase.productId);
		// Only products that StoreManager knows as Android in-app items are finalized; any other
		// id is logged as an error.
		if (androidInAppProduct != null)
		{
			InAppPurchase.instance.FinalizePurchase(this.ForGoogleId(googlePurchase.productId), googlePurchase.originalJson, googlePurchase.signature);
		}
		else
		{
			UtilScript.LogError("InAppPurchaseGoogle COULD NOT FIND ITEM - " + googlePurchase.productId);
		}
	}
	private void googleConsumeFailed(string reason)
	{
		this.asyncCallInProgress = false;
		UtilScript.Log("InAppPurchaseGoogle google consume failed: " + reason);
		GoogleIAB.consumingSomething = false;
	}
	private void billingSupportedEvent()
	{
		UtilScript.Log("InAppPurchaseGoogle google billing supported, starting inventory query");
		this.sdkOnline = true;
		Dictionary<string, StoreItem> productList = StoreManager.instance.GetProductList();
		List<string> list = new List<string>();
		foreach (StoreItem current in productList.Values)
		{
			// Ids that are null or shorter than two characters, including empty strings, are left
			// out of the query.
			if (current.googleProductId != null && current.googleProductId.Length > 1)
			{
				list.Add(current.googleProductId);
			}
		}
		// queryingInventory keeps a repeated billing-supported event from starting a second query
		// while one is running; both query handlers reset it.
		if (!this.queryingInventory)
		{
			this.queryingInventory = true;
			GoogleIAB.queryInventory(list.ToArray());
		}
	}
	/// <summary>
	/// Resets the init flags so a later InitGoogle call can try again.
	/// </summary>
	private void billingNotSupportedEvent(string reason)
	{
		this.asyncCallInProgress = false;
		this.googleInited = false;
		this.googleIniting = false;
		UtilScript.LogError("InAppPurchaseGoogle GOOGLE BILLING NOT SUPPORTED - " + reason);
		this.sdkOnline = false;
	}
	/// <summary>
	/// Sends one bulk consume for all the given items instead of one call each, then ends after a
	/// 0.2-second wait.
	/// </summary>
	private IEnumerator ConsumeItems(List<StoreItem> items)
	{
		List<string> skus = new List<string>();
		using (List<StoreItem>.Enumerator enumerator = items.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				StoreItem item = enumerator.Current;
				skus.Add(item.googleProductId);
			}
		}
		this.asyncCallInProgress = true;
		UtilScript.Log("InAppPurchaseGoogle ConsumeItems bulk consume " + string.Join(",", skus.ToArray()));
		GoogleIAB.consumeProducts(skus.ToArray());
		yield return new WaitForSeconds(0.2f);
		yield break;
	}
	private void googleQueryInventoryFailed(string reason)
	{
		this.queryingInventory = false;
		this.asyncCallInProgress = false;
		base.StopCoroutine("InitTimeout");
		this.googleInited = false;
		this.googleIniting = false;
		Debug.LogError("InAppPurchaseGoogle google query inventory failed: " + reason);
		this.asyncCallInProgress = false;
	}
	/// <summary>
	/// Restores state left from earlier sessions: consumables Google still reports as purchased are
	/// consumed, and non-consumables missing locally are granted as real-cash purchases.
	/// </summary>
	private void googleQueryInventorySuccess(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		this.queryingInventory = false;
		this.asyncCallInProgress = false;
		base.StopCoroutine("InitTimeout");
		Debug.Log("InAppPurchaseGoogle google inventory query success");
		List<StoreItem> list = new List<StoreItem>();
		if (purchases.Count > 0)
		{
			foreach (GooglePurchase current in purchases)
			{
				StoreItem androidInAppProduct = StoreManager.instance.GetAndroidInAppProduct(current.productId);
				// Consumables are only collected here, for the single bulk consume below.
				if (androidInAppProduct != null && androidInAppProduct is ConsumableItem)
				{
					list.Add(androidInAppProduct);
				}
				else if (androidInAppProduct != null && !androidInAppProduct.isOwned())
				{
					Debug.Log(string.Concat(new string[]
					{
						"InAppPurchaseGoogle.googleQueryInventorySuccess -  found incomplete purchase of ",
						androidInAppProduct.name,
						", completing now..."
					}));
					InventoryManager.instance.PurchaseItem(androidInAppProduct, InventoryManager.PurchaseType.RealCash);
				}
			}
			if (list.Count > 0)
			{
				base.StartCoroutine(this.ConsumeItems(list));
			}
		}
		if (skus.Count > 0)
		{
			foreach (GoogleSkuInfo current2 in skus)
			{
				StoreItem product = this.ForGoogleId(current2.productId);
				// The first price recorded for a product is kept; later queries do not replace it.
				if (!InAppPurchase.instance.productToPrice.ContainsKey(product))
				{
					UtilScript.Log("InAppPurchaseGoogle inventory query returned " + product.googleProductId + " with price " + current2.price);
					InAppPurchase.instance.productToPrice.Add(product, current2.price);
				}
			}
		}
		// These flags are set even when both lists are empty, so an account with no purchases
		// still finishes initialising.
		this.googleInited = true;
		this.googleIniting = false;
		this.productsLoaded = true;
	}
	private void purchaseFailedEvent(string reason)
	{
		this.asyncCallInProgress = false;
		UtilScript.Log("InAppPurchaseGoogle purchaseFailedEvent: " + reason);
		// A reason containing the lowercase text cancel is reported with false instead of true;
		// the match is case-sensitive.
		if (reason.Contains("cancel"))
		{
			InAppPurchase.instance.NotifyPurchaseFailed(reason, false);
		}
		else
		{
			InAppPurchase.instance.NotifyPurchaseFailed(reason, true);
		}
	}
	/// <summary>
	/// Handlers are attached only on the Google platform, matching the removal in OnDisable.
	/// </summary>
	private void OnEnable()
	{
		if ("Google" == GameConstants.app_platform)
		{
			GoogleIABManager.billingSupportedEvent += new Action(this.billingSupportedEvent);
			GoogleIABManager.billingNotSupportedEvent += new Action<string>(this.billingNotSupportedEvent);
			GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += new Action<string, string>(this.googleVerifiedEvent);
			GoogleIABManager.purchaseSucceededEvent += new Action<GooglePurchase>(this.googlePurchaseSuccessful);
			GoogleIABManager.purchaseFailedEvent += new Action<string>(this.purchaseFailedEvent);
			GoogleIABManager.queryInventorySucceededEvent += new Action<List<GooglePurchase>, List<GoogleSkuInfo>>(this.googleQueryInventorySuccess);
			GoogleIABManager.queryInventoryFailedEvent += new Action<string>(this.googleQueryInventoryFailed);
			GoogleIABManager.consumePurchaseSucceededEvent += new Action<GooglePurchase>(this.googleConsumeSuccessful);
			GoogleIABManager.consumePurchaseFailedEvent += new Action<string>(this.googleConsumeFailed);
		}
	}
	private void OnDisable()
	{
		if ("Google" == GameConstants.app_platform)
		{
			// Removing with a new delegate instance works because delegates compare equal by
			// target and method.
			GoogleIABManager.billingSupportedEvent -= new Action(this.billingSupportedEvent);
			GoogleIABManager.billingNotSupportedEvent -= new Action<string>(this.billingNotSupportedEvent);
			GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= new Action<string, string>(this.googleVerifiedEvent);
			GoogleIABManager.purchaseSucceededEvent -= new Action<GooglePurchase>(this.googlePurchaseSuccessful);
			GoogleIABManager.purchaseFailedEvent -= new Action<string>(this.purchaseFailedEvent);
			GoogleIABManager.queryInventorySucceededEvent -= new Action<List<GooglePurchase>, List<GoogleSkuInfo>>(this.googleQueryInventorySuccess);
			GoogleIABManager.queryInventoryFailedEvent -= new Action<string>(this.googleQueryInventoryFailed);
			GoogleIABManager.consumePurchaseSucceededEvent -= new Action<GooglePurchase>(this.googleConsumeSuccessful);
			GoogleIABManager.consumePurchaseFailedEvent -= new Action<string>(this.googleConsumeFailed);
		}
	}
	private void InitGoogle()
	{
		// Runs at most one initialisation: it is skipped while one is in progress, after success,
		// or while any other call is pending.
		if (!this.googleIniting && !this.googleInited && !this.asyncCallInProgress)
		{
			UtilScript.Log("InAppPurchaseGoogle InitGoogle - do it!");
			this.googleIniting = true;
			this.asyncCallInProgress = true;
			// Started by name so the inventory handlers can stop it with
			// StopCoroutine("InitTimeout"), which only affects coroutines started by name.
			base.StartCoroutine("InitTimeout");
			GoogleIAB.init(GameConstants.googlePublicKey2);
			GoogleIAB.setAutoVerifySignatures(true);
		}
		else
		{
			UtilScript.Log("InAppPurchaseGoogle InitGoogle - already initing?!");
		}
	}
	/// <summary>
	/// If no inventory result arrives within 15 seconds, the busy flag is cleared so purchases and
	/// retries are not blocked; googleIniting is left as it is.
	/// </summary>
	private IEnumerator InitTimeout()
	{
		yield return new WaitForSeconds(15f);
		this.asyncCallInProgress = false;
		yield break;
	}
	private void OnApplicationQuit()
	{
		if ("Google" == GameConstants.app_platform)
		{
			GoogleIAB.unbindService();
		}
	}
}
