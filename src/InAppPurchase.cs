using UnityEngine;
using UnityEngine.UI;
using System;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using P31RestKit;

/// <summary>
/// Singleton that sends every purchase through one platform provider. It keeps the pending purchase
/// in KeychainPrefs until the item is granted, so an interrupted purchase can be retried on a later
/// launch.
/// </summary>
public class InAppPurchase : MonoBehaviour
{
	private InAppPurchaseProvider provider;

	[SerializeField]
	private InAppPurchaseProvider iosProvider;
	[SerializeField]
	private InAppPurchaseProvider editorProvider;
	[SerializeField]
	private InAppPurchaseProvider googleProvider;
	[SerializeField]
	private InAppPurchaseProvider amazonProvider;
	
	public ProductInAppPanel inAppPanel; //a reference to the UI in-app panel (gives updates to the ui)
	public Dictionary<StoreItem, string> productToPrice = new Dictionary<StoreItem,string>();
	public OnPricesUpdated pricesUpdatedDelegate; //delegate to call when prices are updated from the store server (any methods to notify user you have current prices)
	public OnPurchaseSuccessfull purchaseSuccessfullDelegate;
	public OnPurchaseCancel purchaseCanceledDelegate;
	
	public delegate void OnPricesUpdated();  //delegate signature
	public delegate void OnPurchaseSuccessfull(); //delegate signature
	public delegate void OnPurchaseCancel(); //delegate signature
	
	//overall event notifier. better to not overextend these events, but may 
	//be required in cases where specific only delegates don't work as intended
	//(ambiguous points of notification)
	public static Action OnPurchaseListener = delegate{};
	
	public Dialog dialog;
	
	//used for direct purchases. can be directly from IAP page but also madows ads
	//and myriad other spots
	public static string directOrigin;
	
	public static InAppPurchase instance;
	
	private string[] productIdsArray;

	private float timeWaited;

	private string OUTSTANDING_PROD_KEY_PARAM = "OPK";
	private string OUTSTANDING_RECEIPT_PARAM = "ORK";
	private string OUTSTANDING_SIGNED_DATA_PARAM = "OSDK";
	
	void Awake()
	{
		// A second copy destroys its whole GameObject, so only the first instance receives
		// provider callbacks. DontDestroyOnLoad keeps that first instance across scene loads.
		if(InAppPurchase.instance != null)
		{
			Debug.LogWarning("Already have an InAppPurchase instance?!");
			GameObject.Destroy(this.gameObject);
			return;
		}
		
		InAppPurchase.instance = this;
		
		// Only "Amazon" selects the Amazon provider. Every other platform value falls through to
		// the Google provider.
		switch(GameConstants.app_platform)
		{
			case "Amazon": 
				Debug.Log("InAppPurchase - using amazon provider");
				provider = amazonProvider; 
				break;
			default: 
				Debug.Log("InAppPurchase - using google provider");
				provider = googleProvider; 
				break;
		}

		DontDestroyOnLoad(this);
	}

	void Start() 
	{
		dialog = ObjectBroker.Get<Dialog>();

		if(this.dialog == null)
		{
			Debug.LogError("InAppPurchase - Couldn't find a dialog to use!");
			StartCoroutine(RetryFindDialog());
		}

		// Providers that init on awake start here. The others init in OnIapPanelOpen, so their
		// prices refresh each time the panel opens.
		if(provider.InitOnAwake())
		{
			Debug.LogError("InAppPurchase - init iap provider");
			provider.Init();
		}
		else
		{
			Debug.LogError("InAppPurchase - provider doesn't require init");
		}

		//Do retry incomplete purchase if purchase in progress
		if(KeychainPrefs.HasKey(OUTSTANDING_PROD_KEY_PARAM))
		{
			// The product key alone marks a purchase as outstanding. Receipt and signed data are
			// stored beside it.
			StartCoroutine(DelayRetryPurchase());
		}
	}
	
	private IEnumerator RetryFindDialog()
	{
		// Tries once after 0.25 s, then every second until a dialog exists. It never gives up.
		yield return new WaitForSeconds(0.25f);
		if(this.dialog == null)
			this.dialog = ObjectBroker.Get<Dialog>();
		while(this.dialog == null)
		{
			yield return new WaitForSeconds(1.0f);
			if(this.dialog == null)
				this.dialog = ObjectBroker.Get<Dialog>();
		}
	}

	private Dialog GetDialog()
	{
		if(this.dialog == null)
			this.dialog = ObjectBroker.Get<Dialog>();
		return this.dialog;
	}
	
	public void ShowOkDialog(string title, string body, System.Action del)
	{
		if(GetDialog() != null){
			GetDialog().ShowOk(title, body, "OK", del, true);
		}
		else{
			Debug.LogError("Failed to display dialog: " + title + ", " + body);
		}
	}
	
	public void ShowYesNoDialog(string title, string body, System.Action yesDel, System.Action noDel)
	{
		if(GetDialog() != null){
			GetDialog().ShowYesNo(title, body, "OK", "NO", yesDel, noDel, false, true);
		}
		else{
			Debug.LogError("Failed to display dialog: " + title + ", " + body);
		}
	}
	
	public void ShowNoButtonDialog(string title, string body)
	{
		if(GetDialog() != null){
			GetDialog().ShowNoButtons(title, body, false);
		}
		else{
			Debug.LogError("Failed to display dialog: " + title + ", " + body);
		}
	}

	//Delay retrying from the start method because it can get in the way of initialization
	private IEnumerator DelayRetryPurchase()
	{
		// The retry runs only from the dialog's OK button, so a dialog must exist first.
		while(this.dialog == null)
		{
			yield return new WaitForSeconds(1.0f);
			if(this.dialog == null)
				this.dialog = ObjectBroker.Get<Dialog>();
		}

		this.dialog.ShowOk("Incomplete Purchase", 
			"Something went wrong during your last purchase. Will try completing it now", 
			"OK", RetryPurchase, true);
	}
	
	private void RetryPurchase()
	{		
		Debug.Log("StartPurchase - trying to complete purchase...");
		
		// Only the Products resources are searched. If no productKey matches, the stored keys stay
		// and the prompt comes back next time.
		UnityEngine.Object[] products = Resources.LoadAll("Products", typeof(StoreItem) );
		foreach (StoreItem storeItem in products)
		{
			if(storeItem.productKey == KeychainPrefs.GetString(OUTSTANDING_PROD_KEY_PARAM))
			{
				// PurchaseSuccessful writes the same keys again before granting.
				PurchaseSuccessful( storeItem, KeychainPrefs.GetString(OUTSTANDING_RECEIPT_PARAM), KeychainPrefs.GetString(OUTSTANDING_SIGNED_DATA_PARAM) );
			}
		}
	}
	
	public void OnIapPanelOpen()
	{
		//ensure the provider is initialized with prices (in other words, we refresh the prices every time they go to the store panel)
		if(!provider.InitOnAwake())
		{
			provider.Init();
		}
	}
		
	//returns list of strings that are store product ids
	public string[] GetProductIdsArray()
	{
	  // Game manages it's own caching of productIdArray which is only called when necessary.
    if (productIdsArray != null && productIdsArray.Length > 0)
    {
      // Once the array is non-empty it is never rebuilt. An empty result is rebuilt on every call.
      return productIdsArray;
    }
    List<String> ids = new List<string>();

    UnityEngine.Object[] products = Resources.LoadAll("Products", typeof(StoreItem) );
    foreach (StoreItem storeItem in products)
    {
      // Items bought with in-game currency, or with no appleProductId, are left out.
      // appleProductId serves as the store id on every provider.
      if (!storeItem.usesInGameCurrency && !String.IsNullOrEmpty(storeItem.appleProductId))
      {
        ids.Add(storeItem.appleProductId);
      }
    }

    UnityEngine.Object[] productBundles = Resources.LoadAll("ProductBundles", typeof(StoreItem) );
    foreach(StoreItem productBundle in productBundles)
    {
      if (!productBundle.usesInGameCurrency && !String.IsNullOrEmpty(productBundle.appleProductId))
      {
        ids.Add(productBundle.appleProductId);
      }
    }

    productIdsArray = ids.ToArray();
    return productIdsArray;
	}
	
	private void RequestProductList( OnPricesUpdated del ) //sets a delegate for onprices fetched
	{
		//prices fetch delegate
		pricesUpdatedDelegate = del;
		
		//have the provider request from the server
		provider.RequestProductList();
	}

	public void NotifyPriceUpdateFailed() {
		// After this, GetPrice returns an empty string for every item until the next successful
		// fetch.
		productToPrice.Clear();
	}
	
	public void NotifyPriceUpdateDelegates()
	{
		if(pricesUpdatedDelegate != null){
			pricesUpdatedDelegate.Invoke();
		}
	}
	
	public void NotifyPurchaseSuccess()
	{
		//do a global events listener invocation. prefer delegates unless intention is to be able to periodically poll the purchase flag
		OnPurchaseListener();
		if( purchaseSuccessfullDelegate != null ){
			purchaseSuccessfullDelegate.Invoke();
		}

	}
	
	public void NotifyPurchaseFailed(string msg, bool showDialog = false)
	{
		if(showDialog)
			provider.ShowErrorDialog("Purchase Failed", msg, "OK");

		if( purchaseCanceledDelegate != null ){
			purchaseCanceledDelegate.Invoke();
		}
	}
	
	public string GetPrice(StoreItem prod)
	{
		if(productToPrice.ContainsKey(prod))
			return productToPrice[prod];
		
		return string.Empty;
	}
	
	public string GetPrice(string appleProdId) {
		// Linear search that returns the first priced item with this id. Returns empty when prices
		// haven't been fetched.
		foreach(StoreItem storeItem in productToPrice.Keys)
		{
			if(storeItem.appleProductId == appleProdId)	
				return productToPrice[storeItem];	
		}
		return string.Empty;
	}
	
	//starts (requests) a purchase for this product. automatically checks
	//internet, and the appropriate things here via several structures
    //
    // origin describes the type of in game menu through which the item was purchased. Ie "store" or "marketplace"
	public virtual void StartPurchase(StoreItem product, OnPurchaseSuccessfull successDel, OnPurchaseCancel cancelDel, string origin = null)
	{		
		//First make sure we don't have any incomplete purchases
		if(KeychainPrefs.HasKey(OUTSTANDING_PROD_KEY_PARAM))
		{
			//retry purchase now
			Debug.Log("StartPurchase - found incomplete purchase - " + product.googleProductId + ", show dialog");
			// The new purchase is dropped, not queued. Choosing NO keeps the stored purchase, so
			// the prompt returns on the next attempt.
			ShowYesNoDialog("Incomplete Purchase", "Something went wrong during your last purchase. Try completing it now?", RetryPurchase, null);
			return;
		}

		Debug.Log("InAppPurchase.StartPurchase - " + product.googleProductId);
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			Debug.Log("InAppPurchase.StartPurchase - No Internet ");
			//you are not connected
			this.provider.ShowErrorDialog("Not Connected", "You Need An Internet Connection In Order To Make Purchases", "Ok");
			
			// The stored delegates are not replaced on this path, so delegates from an earlier
			// purchase remain.
			if(cancelDel != null)
				cancelDel();
		}
		else
		{
			// These are shared fields, so a purchase started before the previous one ends replaces
			// its callbacks.
			purchaseSuccessfullDelegate = successDel;
			purchaseCanceledDelegate = cancelDel;
		
			StartCoroutine(PurchaseAfterStoreInit(product));
		}
	}
	
	private IEnumerator PurchaseAfterStoreInit(StoreItem product)
	{
		Debug.Log("InAppPurchase.PurchaseAfterStoreInit - wait for provider init...");
		timeWaited = 0.0f;
		ShowNoButtonDialog("Contacting Store", "Contacting Store...");

		// Polls every 0.1 s for at most about 9 s, then continues whether or not init finished.
		while(provider.IsIniting() && timeWaited < 9.0f)
		{
			yield return new WaitForSeconds(0.1f);
			timeWaited += 0.1f;
		}
		Debug.Log("InAppPurchase.PurchaseAfterStoreInit - provider finished initing ");
		if(this.dialog != null)
			this.dialog.Dismiss();
				
		if(!provider.CanMakePurchase())
		{
			Debug.Log("InAppPurchase.PurchaseAfterStoreInit - provider can't make purchase, show error ");
			// Still initing here means the wait timed out. Otherwise purchasing is disabled on the
			// device.
			if(provider.IsIniting()) {
				NotifyPurchaseFailed("Unable to contact store at this time", true);
			}
			else {
				NotifyPurchaseFailed("Please Enable In App Purchasing On Your Device", true);
			}
			yield break;
		}
		
		provider.StartPurchase(product);
	}
	
	public void PurchaseSuccessful(StoreItem product, string receipt, string signedData = null)
	{
		Debug.Log("InAppPurchase.PurchaseSuccessful - " + product.googleProductId);

		//Store purchase info incase something goes wrong
		KeychainPrefs.SetString(OUTSTANDING_PROD_KEY_PARAM, product.productKey);
		KeychainPrefs.SetString(OUTSTANDING_SIGNED_DATA_PARAM, signedData);
		KeychainPrefs.SetString(OUTSTANDING_RECEIPT_PARAM, receipt);
		// Flushed before anything is granted. If the app dies after this point, Start finds the
		// key and retries.
		KeychainPrefs.Save();

		// When true, nothing is granted here, and the keys stay set until FinalizePurchase runs.
		if(!provider.DoConsumeBeforeAdding(product))
		{
			//otherwhise items acquired via purchase is added now
			FinalizePurchase(product, receipt, signedData);
		}

		Debug.Log("Purchase successful, call success delegate/action");

		// Success callbacks fire even when granting is deferred.
		if( purchaseSuccessfullDelegate != null )
		{
			purchaseSuccessfullDelegate.Invoke();
		}
		
		OnPurchaseListener();
	}
	
	public void FinalizePurchase(StoreItem product, string receipt, string signedData = null)
	{
		Debug.Log("InAppPurchase.FinalizePurchase - " + product.googleProductId);

		StatsTracking.logEvent("IAP Purchase", "productName", product.productName);

		// A failure while reporting is logged and swallowed. The grant in finally still runs.
		try {
			Dictionary<string, int> productValues = GetCurrencyValuesFor(product);
			provider.ReportPurchase(productValues, product, receipt, signedData);

		} catch (Exception e) {
			UtilScript.LogError("ERROR SENDING PURCHASE DATA TO SERVER " + e.Message + "\n" + e.StackTrace);
		} finally {
			InventoryManager.instance.PurchaseItem(product, InventoryManager.PurchaseType.RealCash);
		}


		//Done completing - clean up incomplete purchase data
		KeychainPrefs.DeleteKey(OUTSTANDING_PROD_KEY_PARAM);
		// The keys are deleted only after a successful grant. If PurchaseItem throws, the keys
		// remain and the purchase is retried on next launch.
		KeychainPrefs.DeleteKey(OUTSTANDING_SIGNED_DATA_PARAM);
		KeychainPrefs.DeleteKey(OUTSTANDING_RECEIPT_PARAM);
		
		// Must equal productKey exactly.
		if(product.productKey == "Catnip")
		{
			//Code to set catnip expiration date is run in inventory manager
			SessionMHandler.Instance.LogAction("buy_catnip");
			// directOrigin is static and holds whatever was last assigned, possibly null.
			StatsTracking.logEvent("KatNip", "Bought", directOrigin);
		}

		//tracking for when purchase is completed
		StatsTracking.logEvent("Purchases", "Bought", product.productKey+"_IAP");
		KeychainPrefs.Save();
	}

	/// <summary>
	/// Returns a dictionary containing product values from the passed in storeItem
	/// </summary>
	/// <returns>The currency values for.</returns>
	/// <param name="storeItem">The store item.</param>
	private Dictionary<String, int> GetCurrencyValuesFor(StoreItem storeItem)
	{
		// Amounts are made positive with Abs. The second slot counts only when its amount is > 0,
		// and it overwrites the first if both use the same currency: 100 Rubies + 50 Rubies
		// reports Rubies = 50. Other item types give an empty dictionary.
		Dictionary<String, int> productValues = new Dictionary<string, int>();
		if (storeItem is ConsumableItem)
		{
			ConsumableItem productConsumable = (ConsumableItem) storeItem;
			if (productConsumable.consumableType == InventoryManager.ComsumableType.Bucks)
			{
				productValues["Rubies"] = Mathf.Abs(productConsumable.numberOfConsumables);
			} else if (productConsumable.consumableType == InventoryManager.ComsumableType.Coins) {
				productValues["Coins"] = Mathf.Abs(productConsumable.numberOfConsumables);
			}
			
			if (productConsumable.numberOfConsumables2 > 0)
			{
				if (productConsumable.consumableType2 == InventoryManager.ComsumableType.Bucks) {
					productValues["Rubies"] = Mathf.Abs(productConsumable.numberOfConsumables2);
				} else if (productConsumable.consumableType2 == InventoryManager.ComsumableType.Coins) {
					productValues["Coins"] = Mathf.Abs(productConsumable.numberOfConsumables2);
				}
			}
		}
		else if (storeItem is ProductBundle)
		{
			ProductBundle productBundle = (ProductBundle) storeItem;
			// Bundles always report both keys, even when an amount is 0.
			productValues["Rubies"] = Mathf.Abs(productBundle.premiumCurrencyAmount);
			productValues["Coins"] = Mathf.Abs(productBundle.softCurrencyAmount);
		}

		return productValues;
	}
}
