/*
 * Runs a store panel. Start pairs each IAPButton with the InAppCurrency products of this panel's
 * subcategory, and sets up the starter bundle and, in the coins panel, the double-coins or
 * earn-coins button. UpdateButtons shows or hides the time-limited starter bundle; when it is
 * hidden, the buttons and listed widgets move up a fixed height and the background shrinks by the
 * same amount, measured from values captured in Awake. Update counts the bundle timer down in real
 * time and reruns UpdateButtons when it expires. Purchases swap the menu anchor for the loading
 * anchor until InAppPurchase reports back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Panel that contains the list of things to purchase
/// </summary>
public class IAPPanel : MenuModalDialog
{
	private const string COINS_SUBCATEGORY = "Coins";
	private const string RUBIES_SUBCATEGORY = "Rubies";
	private const string STARTER_SUBCATEGORY = "StarterEgypt";
	private const string DOUBLE_COINS_SUBCATEGORY = "DoubleCoins";
	/// <summary>
	/// Vertical offset in local units: when the starter bundle is hidden, buttons and stuffToMoveUp
	/// widgets rise by 120 and the background's y scale drops by 120.
	/// </summary>
	private const float STARTER_BUNDLE_HEIGHT_CHANGE = 120;
	/// <summary>
	/// Selects which products fill the buttons; only the coins subcategory sets up the double-coins
	/// button and moves it.
	/// </summary>
	public string subcategory = COINS_SUBCATEGORY;
	
	public GameObject fbRequestButton;
	public GameObject background;
	
	/// <summary>
	/// IAP buttons that this dialog controls
	/// </summary>
	public IAPButton[] buttons;
	
	/// <summary>
	/// The starter bundle button
	/// </summary>
	public IAPButton starterBundleButton;
	
	/// <summary>
	/// The starter bundle timeleft.
	/// </summary>
	public UILabel starterBundleTimeleft;
	
	/// <summary>
	/// The no ads label
	/// </summary>
	public UILabel noAdsLabel;
	
	/// <summary>
	/// The double coins button
	/// </summary>
	public IAPButton doubleCoinsButton;
	public UILabel doubleCoinsBoughtLabel;
	
	/// <summary>
	/// The menu anchor.  Bleh.  There was a bug with the touch collider stuff and this was the "fix"
	/// </summary>
	public GameObject menuAnchor;
	
	/// <summary>
	/// The loading anchor.  Bleh.  There was a bug with the touch collider stuff and this was the "fix"
	/// </summary>
	public GameObject loadingAnchor;
	
	public GameObject dblCoinsGroup;
	
	public GameObject restoreButton;
	
	public GameObject[] stuffToMoveUp;
	public GameObject defaultFocus;
	
	/// <summary>
	/// Starting y of each stuffToMoveUp object, so repeated UpdateButtons calls set absolute
	/// positions instead of adding the offset again.
	/// </summary>
	private Dictionary<GameObject, float> initHeights = new Dictionary<GameObject, float>();
	
	/// <summary>
	/// Starting local position of each button that moves with the starter bundle, kept for the same
	/// reason.
	/// </summary>
	private Dictionary<GameObject, Vector3> initialIAPButtonPositions;
	private float initialBackgroundHeight;
	public OfferwallDialog offerwallDialog;
	private StoreItem doubleCoinsProduct;
	
	/// <summary>
	/// Both properties return ObjectBroker.Get&lt;IAPPanel&gt;(), the same lookup.
	/// </summary>
	public static IAPPanel instance
	{
		get { return ObjectBroker.Get<IAPPanel>(); }
	}
	
	public static IAPPanel rubyInstance
	{
		get { return ObjectBroker.Get<IAPPanel>(); }
	}
	
	protected override void Awake()
	{
		ObjectBroker.Register(this);
		StarterBundleTimeTracker.Initialize();
		
		initialIAPButtonPositions = new Dictionary<GameObject, Vector3>();
		foreach (IAPButton button in buttons)
		{
			initialIAPButtonPositions[button.gameObject] = button.transform.localPosition;
		}
		initialBackgroundHeight = background.transform.localScale.y;

		// The double-coins button joins the same table only in the coins panel, so it moves with
		// the starter bundle too.
		if(subcategory == COINS_SUBCATEGORY)
		{
			initialIAPButtonPositions[doubleCoinsButton.gameObject] = doubleCoinsButton.transform.localPosition;
		}
		
		base.Awake();
		
		// Dictionary.Add throws if the same object appears twice in stuffToMoveUp.
		foreach(GameObject go in stuffToMoveUp)
			initHeights.Add(go, go.transform.localPosition.y);
		
		if("Google" == GameConstants.app_platform)
		{
			NGUITools.SetActive(dblCoinsGroup, false);
		}
	}
	
	void Start()
	{
		if(GameParameters.showNoAdsLabel == 0)
			noAdsLabel.text = string.Empty;
		
		List<StoreItem> iapProducts = GetIAPProducts(subcategory);
		
		

		// Buttons take products by index in sorted order; buttons beyond the product count get no
		// product.
		for(int bIndex = 0; bIndex < buttons.Length; bIndex++)
		{
			if(iapProducts.Count > bIndex)
				buttons[bIndex].SetIAPProduct(iapProducts[bIndex]);
		}
		List<StoreItem> starterBundleProducts = GetIAPProducts(STARTER_SUBCATEGORY);
		// The starter button always gets the CoinsIAPStarter2 product, whatever the subcategory.
		StoreItem starterProducts = StoreManager.instance.GetProduct("CoinsIAPStarter2");
		starterBundleButton.SetIAPProduct(starterProducts);
		
		if(subcategory == COINS_SUBCATEGORY)
		{
			// With earnCoinsButton set to 1, the double-coins slot becomes an earn-coins button.
			// Otherwise it takes the first DoubleCoins product, so that subcategory must hold at
			// least one item or the indexing throws.
			if(GameParameters.earnCoinsButton == 1)
			{				
				doubleCoinsBoughtLabel.text = "TAP";
				doubleCoinsButton.MakeEarnCoinsButton();
			}
			else
			{
				doubleCoinsBoughtLabel.text = "BOUGHT";
				List<StoreItem> ddcPanels = GetIAPProducts(DOUBLE_COINS_SUBCATEGORY);
				doubleCoinsProduct = ddcPanels[0];
				doubleCoinsButton.SetIAPProduct(doubleCoinsProduct);
			}
		}
		
		if("Amazon" == GameConstants.app_platform)
		{
			noAdsLabel.enabled = false;
			noAdsLabel.text = "";
		}
	}
	
	private void OnEnable()
	{
		// Reapplies the earn-coins look each time the panel object is enabled, because Start runs
		// only once.
		if(subcategory == COINS_SUBCATEGORY && GameParameters.earnCoinsButton == 1)
		{
			doubleCoinsBoughtLabel.text = "TAP";
			doubleCoinsButton.MakeEarnCoinsButton();
		}
	}
	
	void OnDestroy()
	{
	}
	
	public override void Show(bool pause = true)
	{
		// When offersOverrideIAP is 1, the panel does not open at all.
		if(GameParameters.offersOverrideIAP == 1)
			return;
		
		InAppPurchase.instance.OnIapPanelOpen();
		
		base.Show(pause);
		NGUITools.SetActive(loadingAnchor, false);
		
		if(offerwallDialog != null)
			NGUITools.SetActive(offerwallDialog.gameObject, false);
		
		// Gives controller focus to defaultFocus; base.Show has already stored the previous
		// selection, which is restored on dismiss.
		UICamera.selectedObject = defaultFocus;
		
		UpdateButtons();
	}
	
	public void ShowAndStartPurchase(string productKey, System.Action<bool> completionHandler = null)
	{
		InAppPurchase.instance.OnIapPanelOpen();
		
		Show();
		
		// An unknown key reports false to the handler without starting a purchase; the panel is
		// still shown.
		StoreItem item = StoreManager.instance.GetProductAmbiguousKey(productKey);
		if(item != null)
			DoPurchase(item, completionHandler);
		else if(completionHandler != null)
			completionHandler(false);
	}
	
	/// <summary>
	/// Calback for when the close button is clicked
	/// </summary>
	void OnCloseClicked()
	{
		Dismiss();
	}
	
	private void OnDebugPress()
	{
		InventoryManager.instance.AddItemCount(
			(InventoryManager.ComsumableType)InventoryManager.CurrencyType.Coins,
			1000,
			InventoryManager.TransactionType.Earned);
	}
	
	/// <summary>
	/// Purchase a storeitem.  Also disable collider on menu until transaction completes
	/// </summary>
	/// <param name='storeItem'>
	/// Store item.
	/// </param>
	/// <param name='completionHandler'>
	/// Called with true if the purchase succeeded, false if it was cancelled.
	/// </param>
	public void DoPurchase(StoreItem storeItem, System.Action<bool> completionHandler = null)
	{
		// Hides the menu and shows the loading view, so the buttons cannot be pressed until the
		// purchase ends.
		NGUITools.SetActive(menuAnchor, false);
		NGUITools.SetActive(loadingAnchor, true);
		
		// Shared by the success and cancel callbacks: it restores the menu, refreshes the buttons
		// and then reports the result.
		System.Action<bool> purchaseFinished = (bool success) => {
			NGUITools.SetActive(menuAnchor, true);
			NGUITools.SetActive(loadingAnchor, false);
			UpdateButtons();
			if(completionHandler != null)
				completionHandler(success);
		};
		
		InAppPurchase.instance.StartPurchase(storeItem, () => {
			purchaseFinished(true);
		}, () => {
			purchaseFinished(false);
		}, "IAPPanel");
		
	}
	
	/// <summary>
	/// Countdown state: initialTimeLeft holds the seconds remaining when UpdateButtons read the
	/// tracker at timeFetchedAt, and -1 means no countdown.
	/// </summary>
	private float initialTimeLeft = -1;
	private float timeSinceLastUpdate = 0;
	private float lastRealTime;
	private float timeFetchedAt;
	/// <summary>
	/// Makes expiry trigger UpdateButtons once instead of on every frame.
	/// </summary>
	private bool buttonsFresh = false;
	void Update()
	{
		if(initialTimeLeft <= 0)
			return;
		
		// Example: 90 s left, fetched at 10 s, shows 60 s when the time is now 40 s.
		float timeDiff = Time.realtimeSinceStartup - timeFetchedAt;
		
		// The label is rewritten at most about once a second.
		if(initialTimeLeft - timeDiff > 0 && timeSinceLastUpdate > 1)
		{			
			starterBundleTimeleft.text = StarterBundleTimeTracker.TimeLeftString(initialTimeLeft - timeDiff);
			lastRealTime = Time.realtimeSinceStartup;
			timeSinceLastUpdate = 0;
			
		}
		
		// After expiry the layout is rebuilt; UpdateButtons sets initialTimeLeft to -1 when the
		// tracker returns no time or the bundle should not display, and that stops Update.
		if(initialTimeLeft - timeDiff < 0 && !buttonsFresh)
		{			
			UpdateButtons();
			buttonsFresh = true;
			
		}
		
		// Adds the whole time since the last label refresh on every frame, not just this frame's
		// delta; lastRealTime moves only when the label is rewritten.
		timeSinceLastUpdate += Time.realtimeSinceStartup - lastRealTime;
	}
	
	/// <summary>
	/// Rebuilds the layout from the stored initial values on every call, so calling it repeatedly
	/// does not accumulate offsets.
	/// </summary>
	private void UpdateButtons()
	{
		if(subcategory == COINS_SUBCATEGORY && "Google" == GameConstants.app_platform && GameParameters.earnCoinsButton == 0)
		{
			NGUITools.SetActive(dblCoinsGroup, false);
		}
	
		bool showStarterBundle = false;
		// A null time means no countdown: the label is cleared and Update stops.
		float? timeLeft = StarterBundleTimeTracker.GetTimeLeft();
		if(timeLeft == null)
		{
			starterBundleTimeleft.text = string.Empty;
			initialTimeLeft = -1;
		}
		else
		{
			starterBundleTimeleft.text = StarterBundleTimeTracker.TimeLeftString(timeLeft.Value);
			initialTimeLeft = timeLeft.Value;
			timeFetchedAt = Time.realtimeSinceStartup;
		}
		
		buttonsFresh = false;
		
		//First, figure out if we are showing the starter bundle...
		showStarterBundle = StarterBundleTimeTracker.ShouldDisplay();
		
		// Even with time left, a bundle that should not display stops the countdown.
		if(!showStarterBundle) //if we are NOT showing it, stop the countdown.
			initialTimeLeft = -1;
		
		NGUITools.SetActive(starterBundleButton.gameObject, showStarterBundle);
		
		//Now, move the buttons accordingly
		foreach(KeyValuePair<GameObject, Vector3> kvp in initialIAPButtonPositions)
		{
			// Example: a button recorded at y 200 sits at 200 with the bundle and at 320 without
			// it.
			Vector3 startPos = kvp.Value;
			if(!showStarterBundle)
				startPos += Vector3.up * STARTER_BUNDLE_HEIGHT_CHANGE;
			
			kvp.Key.transform.localPosition = startPos;
		}
		
		foreach(GameObject go in stuffToMoveUp)
		{
			Vector3 pos = go.transform.localPosition;
			if(showStarterBundle)
				pos.y = initHeights[go];
			else
				pos.y = initHeights[go] + STARTER_BUNDLE_HEIGHT_CHANGE;
			
			go.transform.localPosition = pos;
		}
		
		Vector3 backgroundScale = background.transform.localScale;
		// Example: an initial y scale of 800 becomes 680 without the bundle.
		if(!showStarterBundle)
			backgroundScale.y = initialBackgroundHeight - STARTER_BUNDLE_HEIGHT_CHANGE;
		else
			backgroundScale.y = initialBackgroundHeight;
		background.transform.localScale = backgroundScale;
		
		if(subcategory == COINS_SUBCATEGORY)
		{
			bool ddcBought = InventoryManager.instance.IsDoubleEarnedCoinsBought();
			// Outside Google, a bought double-coins item shows the BOUGHT label, hides its price
			// and disables its collider so it cannot be bought again.
			if("Google" != GameConstants.app_platform)
			{
				NGUITools.SetActive(doubleCoinsBoughtLabel.gameObject, ddcBought);
				NGUITools.SetActive(doubleCoinsButton.productPriceLabel.gameObject, !ddcBought);
				doubleCoinsButton.collider.enabled = !ddcBought;
				
				if (ddcBought)
				{
					doubleCoinsBoughtLabel.text = "BOUGHT";
				}					
			}
		}
		//awkward way for me to check that I need to turn this stuff off.
		if("Amazon" == GameConstants.app_platform || "Google" == GameConstants.app_platform)
			NGUITools.SetActive(restoreButton, false);
		
		if(GameParameters.hideAllFB == 1 && fbRequestButton != null)
			NGUITools.SetActive(fbRequestButton, false); 
	}
	
	/// <summary>
	/// Gets the I AP products.
	/// </summary>
	/// <returns>
	/// The I AP products.
	/// </returns>
	/// <param name='subcategory'>
	/// Subcategory.
	/// </param>
	private List<StoreItem> GetIAPProducts(string subcategory)
	{		
		// Keeps InAppCurrency items of the given subcategory, dropping EarnCoinsIAP when
		// ShowEarnCoins returns true or the platform is Amazon, then sorts them with StoreItem's
		// own ordering.
		List<StoreItem> storeItems = StoreManager.instance.GetStoreItems();
		
		List<StoreItem> iapItems = new List<StoreItem>();
		
		foreach(StoreItem item in storeItems)
		{
			if(item.myCategory == StoreManager.CategoryType.InAppCurrency && item.subCategory == subcategory)
			{
				if(item.productKey == "EarnCoinsIAP" && (GameParameters.ShowEarnCoins() || GamePlatform.app_platform == "Amazon"))
					continue;
				
				iapItems.Add(item);
			}
		}
		
		iapItems.Sort();
		
		return iapItems;
	}
	
	void LateUpdate()
	{
		// GetKey is true on every frame the back key is held, so JustClosedIAP is called on each
		// such frame, while Dismiss only acts while the panel is showing.
		if(Application.platform == RuntimePlatform.Android && Input.GetKey(KeyCode.Escape))
		{
			Menu.instance.JustClosedIAP();
			OnCloseClicked();
		}
	}
	
	private bool restoring = false;
	
	/// <summary>
	/// Called when we click the restore button
	/// </summary>
	private void RestoreClicked()
	{
		
	}
	
	private System.Collections.IEnumerator TestRestoreFail()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		Debug.Log("Restore failed!");
		RestoreFailed();
	}
	
	
	/// <summary>
	/// Called if we've successfully restored both products.
	/// </summary>
	public void RestoreSuccess()
	{		
		Debug.Log("Restore Success, panel=" + name);
		// Reopens the menu, then grants restored products whose ids contain DoubleCoins or Egypt
		// as restored purchases before refreshing the layout.
		NGUITools.SetActive(menuAnchor, true);
		NGUITools.SetActive(loadingAnchor, false);
		
		Dialog.Instance.ShowOk("Restore success!", "Your purchases have been restored!");
		
		restoring = false;
		
		if(restoredProducts != null)
		{
			foreach(string product in restoredProducts)
			{
				Debug.Log("Completing purchase restore for product " + product);
				if (product.Contains(DOUBLE_COINS_SUBCATEGORY))
				{
					Debug.Log("Completing purchase restore for DoubleCoins ");
					InventoryManager.instance.PurchaseItem(StoreManager.instance.GetInAppProduct(product), InventoryManager.PurchaseType.RestoredPurchase);
				}
				if(product.Contains("Egypt"))
				{
					Debug.Log("Completing purchase restore for Egypt");
					InventoryManager.instance.PurchaseItem(StoreManager.instance.GetInAppProduct(product), InventoryManager.PurchaseType.RestoredPurchase);
				}
			}
		}
		
		UpdateButtons();
	}
	
	/// <summary>
	/// Called if we failed to restore all transactions
	/// </summary>
	public void RestoreFailed()
	{
		Debug.Log("Restore Failed, panel=" + name);
		NGUITools.SetActive(menuAnchor, true);
		NGUITools.SetActive(loadingAnchor, false);
		
		UpdateButtons();
		
		Dialog.Instance.ShowOk("Restore failed!", "We're sorry, there was an error connecting to iTunes");
		
		restoring = false;
	}
	
	List<string> restoredProducts;
	private void purchaseSuccessful(string productIdentifier, string receipt, int quantity)
	{
		// Product ids are collected only while a restore is in progress, for RestoreSuccess to
		// grant.
		if(restoring)
			restoredProducts.Add(productIdentifier);
	}
}
