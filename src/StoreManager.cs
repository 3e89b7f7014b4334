/*
 * Abstract singleton base for the in-game store. Awake loads StoreItem assets from the Resources
 * folders "Products" and "ProductBundles" into a sorted list and into lookups by product key and
 * equip type, and loads ProductBundle assets into a bundle lookup. Subclasses supply ownership,
 * purchase, balance, preview and save behaviour through the abstract methods, and shared flows
 * here call them: purchase-and-equip, level and achievement rewards, and buyable counts.
 * UpdateConsumableValues and InitializePreview are abstract as well. UpdateCloudPrices and
 * GetBundleForKey copy price data from FetchPrices.GetProdNameToPrice onto items and bundles on
 * demand, overwriting the asset values in place.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public abstract class StoreManager : MonoBehaviour {

	public enum CategoryType{InAppCurrency, InGameCurrency, InAppSpins, None, InAppPremiumCurrency, SubCategories, Weapons};
	public enum EquipType {Streaker, Mount, Upgradeable, Currency, Coins, GameMode, Fun, Censor, Board, Gun};
	/// <summary>
	/// Static, and replaced with a new list each time LoadStoreItems runs.
	/// </summary>
	private static List<StoreItem> storeItemList = new List<StoreItem>();
	public GenericDialog dialog;
	/// <summary>
	/// Holds at most one equipped item per EquipType; EquipAndSaveItem sets it.
	/// </summary>
	private Dictionary<EquipType, EquipableItem> equippedItemByType = new Dictionary<EquipType, EquipableItem>();
	/// <summary>
	/// Every loaded item keyed by productKey; a repeated key makes Dictionary.Add throw.
	/// </summary>
	private Dictionary<string, StoreItem> prodKeyToStoreItem = new Dictionary<string, StoreItem>();
	/// <summary>
	/// Lists the equipable items of each EquipType for GetRandomProduct.
	/// </summary>
	private Dictionary<EquipType, List<StoreItem>> equipToProds = new Dictionary<EquipType, List<StoreItem>>();
	private Dictionary<string, ProductBundle> bundleKeyToBundle = new Dictionary<string, ProductBundle>();
	/// <summary>
	/// Re-read from FetchPrices on each GetBundleForKey and UpdateCloudPrices call, and may be null
	/// until prices have been fetched.
	/// </summary>
	private Dictionary<string, FetchPrices.CloudProduct> priceList;

	public static StoreManager instance;
	
    /// <summary>
    /// A protected constructor means only subclasses can construct this.
    /// </summary>
    protected StoreManager() { } // guarantee this will be always a singleton only - can't use the constructor!
	
	/**
	 * Returns the path where prefabs of store items are stored.
	 */
	public abstract string STORE_ROOT_PATH();
	
	/**
	 * Returns the name of the directory in the CloudData bucket to store DLC JSON data.
	 */
	public abstract string DLC_CLOUD_BUCKET();

	public abstract bool DLC_ENABLED();

	/**
	 * Returns a single word name of the currency enum type (e.g. "InAppCurrency")
	 */
	public abstract string CURRENCY_NAME();
	
	protected abstract void InitializePreview();

	public abstract void UpdateConsumableValues();

    public abstract int GetCurrentBalance();

	public abstract bool isOwned(StoreItem storeItem);
	
	public abstract bool canPurchase(StoreItem storeItem);
	
	public abstract bool isEquipped(StoreItem storeItem);
	
	public abstract void purchaseItem(StoreItem storeItem, InventoryManager.PurchaseType purchaseType);

	public abstract void SaveEquippedItem(StoreItem storeItem);

	private void Awake() 
	{
		// A second store manager destroys its GameObject and loads nothing; store items are loaded
		// before bundles.
		if ( instance != null ) {
			Destroy(gameObject);
			return;
		}
		instance = this;
		priceList = FetchPrices.GetProdNameToPrice;
		LoadStoreItems();
		LoadBundles();
	}
	
	private void LoadStoreItems() 
	{
		var products = Resources.LoadAll("Products", typeof(StoreItem));


		
		// Bundle assets are loaded here as StoreItem too, so bundles appear in the item list and
		// the product-key lookup as well as in bundleKeyToBundle.
		var bundles = Resources.LoadAll("ProductBundles", typeof(StoreItem));
		
		List<UnityEngine.Object> stuff = new List<UnityEngine.Object>(products);
		stuff.AddRange(bundles);
		storeItemList = new List<StoreItem>();
		
		foreach (UnityEngine.Object o in stuff) {
			var item = (StoreItem)o;
			// A missing product name is only logged; the item is still added.
			if (item.productName == null || item.productName.Length <= 0) {
				 Debug.LogError( "Product is missing a Product Name: " + item.name );
			}
			storeItemList.Add(item);
			// A duplicate key is logged first, and then the Add below throws ArgumentException,
			// which ends loading for the remaining items.
			if (prodKeyToStoreItem.ContainsKey(item.productKey))
			{
				Debug.LogError("Duplicate product key " + item.productKey + " found on object " + item.name);
			}
			prodKeyToStoreItem.Add(item.productKey, item);

			if (item is EquipableItem) {
				var equipItem = (EquipableItem)item;
				if (!equipToProds.ContainsKey(equipItem.equipType())) {
					equipToProds.Add(equipItem.equipType(), new List<StoreItem>());
				}
				equipToProds[equipItem.equipType()].Add(equipItem);
			}
			
		}

		// Ordering comes from StoreItem's own comparison.
		storeItemList.Sort();
	}
	
	public List<StoreItem> GetStoreItems() {
		return storeItemList;
	}
	
	/*
	 * Gets the product item by explicit string reference.  This is read from the Unity Inspector when attached to prefabs.
	 */
	public StoreItem GetStoreItem(string productKey) 
	{
		// A linear scan of the sorted list that returns the first item whose key matches, or null.
		foreach (var item in storeItemList) {
			if (item.productKey == productKey) {
				return item;
			}
		}
		return null;
	}
	
	private void LoadBundles() 
	{
		var products = Resources.LoadAll("ProductBundles", typeof(ProductBundle));
		
		foreach (UnityEngine.Object o in products) {
			var bundle = (ProductBundle)o;
			// Bundle keys must be unique, since Dictionary.Add throws on a repeat.
			bundleKeyToBundle.Add(bundle.productKey, bundle);
		}
	}
	
	public ProductBundle GetBundleForKey(string bundleKey) {
		if (!bundleKeyToBundle.ContainsKey(bundleKey)) {
			return null;
		}
		// Returns the shared asset object, and its fields are overwritten in place on each call,
		// so every holder of the bundle sees the latest prices.
		var bundle = bundleKeyToBundle[bundleKey];
		priceList = FetchPrices.GetProdNameToPrice;
		if (priceList != null) {
			if (priceList.ContainsKey(bundle.productKey)) {
				
				bundle.softCurrencyAmount = priceList[bundle.productKey].gems;
				bundle.premiumCurrencyAmount = priceList[bundle.productKey].bucks;
				var idx = 0;
				// The award arrays are rebuilt to the length of awardKey, and awardCount is read
				// at the same index. For example, awardKey ["a","b"] with awardCount [3,1] gives
				// productAwards [item a, item b] and productCounts [3,1].
				bundle.productAwards = new StoreItem[priceList[bundle.productKey].awardKey.Length];
				bundle.productCounts = new int[priceList[bundle.productKey].awardKey.Length];
				foreach (string s in priceList[bundle.productKey].awardKey) {
					var si = this.GetProduct(s);
					// An unknown key is logged and its slot is left null.
					if (si == null) {
						UnityEngine.Debug.LogError("Couldn't find bundle " + bundleKey + " product for product key: " + s);
					}
					
					bundle.productAwards[idx] = si;
					bundle.productCounts[idx] = priceList[bundle.productKey].awardCount[idx];
					++idx;
				}
				
			}
			else {
				UtilScript.Log("GetBundleForKey(): price list doesn't contain bundle key: " + bundle.productKey);
			}
		}
		else {
			UtilScript.Log("GetBundleForKey(): price list is still null");
		}

		return bundle;
	}

	// This is a slow reverse look up because the data structure is keyed by product key only
	public StoreItem GetProductAmbiguousKey(string prodIdentifier) 
	{
		// Matches an Apple product id, a Google product id or a product key. Dictionary
		// enumeration order is not defined, so when several items share an identifier the one
		// returned is not fixed.
		foreach (KeyValuePair<string, StoreItem> kvp in prodKeyToStoreItem) 
		{
			 if( kvp.Value.appleProductId == prodIdentifier ||
				 kvp.Value.googleProductId == prodIdentifier ||
				 kvp.Value.productKey == prodIdentifier            ) 
			{
				return kvp.Value;
			}
		}
		return null;
	}

	public StoreItem GetProduct(string prodKey) {
		if (prodKeyToStoreItem.ContainsKey(prodKey)) {
			return prodKeyToStoreItem[prodKey];
		}
		return null;
	}

	public StoreItem GetRandomProduct(EquipType equipType) {
		// Throws KeyNotFoundException when no equipable item of that type was loaded; the
		// exclusive maximum of Range keeps the index inside the list.
		return equipToProds[equipType][UnityEngine.Random.Range(0,equipToProds[equipType].Count)];
	}
	
	public StoreItem GetInAppProduct(string productIdentifier) 
	{
		foreach (KeyValuePair<string, StoreItem> kvp in prodKeyToStoreItem) 
		{
			if (kvp.Value.appleProductId == productIdentifier) 
			{
				return kvp.Value;
			}
		}
		return null;
	}
	
	public StoreItem GetAndroidInAppProduct( string productIdentifier )
	{
		foreach (KeyValuePair<string, StoreItem> kvp in prodKeyToStoreItem) 
		{
			if (kvp.Value.googleProductId == productIdentifier) 
			{
				return kvp.Value;
			}
		}
		return null;
	}

	public List<string> GetInAppProductIdentifiers() 
	{
		List<string> prods = new List<string>();
		// Collects only Apple product ids, skipping items whose id is null or empty.
		foreach (KeyValuePair<string, StoreItem> kvp in prodKeyToStoreItem) 
		{
			if (!string.IsNullOrEmpty(kvp.Value.appleProductId))
			{
				prods.Add(kvp.Value.appleProductId);
			}
		}
		
		
		return prods;
	}	

	
	public Dictionary<string, StoreItem> GetProductList() 
	{
		return prodKeyToStoreItem;
	}

	/// <summary>
	/// For subclasses to call: consumable values are updated before the preview is initialised.
	/// </summary>
	protected void InitStoreManager() {
		UpdateConsumableValues();
        InitializePreview();
	}
	
	public StoreItem CheckForLevelRewards(int level) {
		UnityEngine.Debug.Log("Checking for unlocked items at level: " + level);
		StoreItem item = null;
		foreach (KeyValuePair<string, StoreItem> kvp in prodKeyToStoreItem) {
			var curItem = kvp.Value;
			// Values of 0 or below mean the item is not unlocked by level. At level 5, unowned
			// items unlocked at 3 and at 5 are both awarded, and the last one awarded in
			// dictionary order is returned, or null if none.
			if (curItem.unlockedAtLevel > 0 && curItem.unlockedAtLevel <= level && !isOwned(curItem)) {
				UnityEngine.Debug.Log("    Awarding product " + curItem.productName + " at level " + level);
				InventoryManager.instance.PurchaseItem(curItem, InventoryManager.PurchaseType.Level);
				item = curItem;
			}
		}
		return item;
	}
	
	public StoreItem CheckForAchievementRewards(Achievement achievement) {
		foreach (KeyValuePair<string, StoreItem> kvp in prodKeyToStoreItem) {
			var curItem = kvp.Value;
			// Unlike the level check, only the first matching item is awarded and returned.
			if (curItem.unlockWithAchievement != null && curItem.unlockWithAchievement.code == achievement.code) {
				UtilScript.Log("Awarding product " + curItem.productName + " for achievement " + achievement.code);
				InventoryManager.instance.PurchaseItem(curItem, InventoryManager.PurchaseType.Achievement);
				return curItem;
			}
		}
		return null;
	}


	public void EquipAndSaveItem(StoreItem storeItem) {
		if (storeItem is EquipableItem) {
			var equipItem = (EquipableItem)storeItem;
			// Removing and then adding replaces the previously equipped item of the same type; a
			// non-equipable item is still passed to SaveEquippedItem.
			if (equippedItemByType.ContainsKey(equipItem.equipType())) {
				equippedItemByType.Remove(equipItem.equipType());
			}
			equippedItemByType.Add(equipItem.equipType(), equipItem);
		}
		
		SaveEquippedItem(storeItem);
	}
	
	public void purchaseAndEquipItem(StoreItem storeItem, InventoryManager.PurchaseType purchaseType)
	{
		// The purchase comes before equipping, and consumable values are refreshed last so they
		// reflect the purchase.
		purchaseItem(storeItem, purchaseType);
		if (storeItem is EquipableItem) {
			var equipItem = (EquipableItem)storeItem;
			EquipAndSaveItem(equipItem);
		}
		UpdateConsumableValues();
	}
	
	public StoreItem GetEquippedItemOfType(EquipType type) {
		if (equippedItemByType.ContainsKey(type)) {
			return equippedItemByType[type];
		}
		return null;
	}

	public void PreviewItem(StoreItem storeItem) {
		// Uses a Preview component on the same GameObject; without one, the call does nothing.
		var preview = GetComponent<Preview>();
		if (preview != null) {
			preview.ItemSelected(storeItem);
		}
	}
	
	public void DestroyPreview() {
		var preview = GetComponent<Preview>();
        
		if (preview != null) {
			preview.DestroyPreview();
		}
	}
	
	public void ResetPreviewItems() {
		InitializePreview();
	}
	
	public void ClearPreview() {
		var preview = GetComponent<Preview>();
		if (preview != null) {
			preview.Clear();
		}
	}
		
	public void UpdateCloudPrices(StoreItem item) {
		priceList = FetchPrices.GetProdNameToPrice;
		// A null item, or one absent from the price list, is left unchanged.
		if (priceList != null && item != null && priceList.ContainsKey(item.productKey)) {
			item.isOnSale = priceList[item.productKey].isSaleActive;
			item.saleDesc = priceList[item.productKey].saleDesc;
			item.priceString = priceList[item.productKey].priceString;
			if (priceList[item.productKey].productName != null) {
				item.productName = priceList[item.productKey].productName;
			}
			item.isFeatured = priceList[item.productKey].isFeatured;
			item.isVisible = priceList[item.productKey].isVisible;
			// Upgrade items take per-level data; all other items take flat prices, descriptions
			// and currency. Null arrays or strings leave the asset value as it is.
			if (item is UpgradeItem) {
				var ui = (UpgradeItem)item;
				if (priceList[item.productKey].levelAmounts != null) {
					ui.levelBoosts = (float[])priceList[item.productKey].levelAmounts;
				}
				ui.defaultBoost = priceList[item.productKey].defaultAmount;
				if (priceList[item.productKey].levelDescriptions != null) {
					ui.levelDescriptions = priceList[item.productKey].levelDescriptions;
				}
				if (priceList[item.productKey].maxDescription != null) {
					ui.maxUpgradeString = priceList[item.productKey].maxDescription;
				}
				// The sale flag set above picks either sale or regular level prices; if the chosen
				// array is null, levelCosts keeps its current value.
				if (item.isOnSale && priceList[item.productKey].levelSalePrices != null) {
					ui.levelCosts = (int[])priceList[item.productKey].levelSalePrices;
				}
				else if (!item.isOnSale && priceList[item.productKey].levelPrices != null) {
					ui.levelCosts = (int[])priceList[item.productKey].levelPrices;
				}
				if (priceList[item.productKey].levelCurrencies != null) {
					ui.levelCurrency = (InventoryManager.ComsumableType[])priceList[item.productKey].levelCurrencies;
				}
			}
			else {
				// A negative price or amount means the asset value stays as it is.
				if (priceList[item.productKey].regPrice >= 0) {
					item.regularPrice = priceList[item.productKey].regPrice;
				}
				if (priceList[item.productKey].salePrice >= 0) {
					item.salePrice = priceList[item.productKey].salePrice;
				}
				if (priceList[item.productKey].description != null) {
					item.productDesc = priceList[item.productKey].description;
				}
				if (priceList[item.productKey].lockedDescription != null) {
					item.lockedDesc = priceList[item.productKey].lockedDescription;
				}
				item.currencyUsed = priceList[item.productKey].currency;
			}
			if (item is ConsumableItem) {
				if (priceList[item.productKey].totalAmount >= 0) {
					((ConsumableItem)item).numberOfConsumables = priceList[item.productKey].totalAmount;
				}
				if (priceList[item.productKey].totalAmount2 >= 0) {
					((ConsumableItem)item).numberOfConsumables2 = priceList[item.productKey].totalAmount2;
				}
			}
		}
	}
	
	private bool isBuyable(StoreItem item) {
		// Counts only items priced in in-game currency, checked against InventoryManager's count
		// of that item's currency.
		return item.usesInGameCurrency && item.IsBuyable(InventoryManager.GetConsumableCount(item.GetCurrencyUsed()));
	}
	
	public int HowManyBuyable() {
		int bal = GetCurrentBalance();
		int ret = 0;
		// Counts every item currently affordable under isBuyable.
		foreach (KeyValuePair<string, StoreItem> kvp in prodKeyToStoreItem) {
			var curItem = kvp.Value;
			if (isBuyable(curItem)) {
				ret++;
			}
		}
		return ret;
	}
	
	public int HowManyOnSaleNotOwned() {
		int ret = 0;
		foreach (KeyValuePair<string, StoreItem> kvp in prodKeyToStoreItem) {
			var curItem = kvp.Value;
			// Passes -1 to IsBuyable in place of a balance.
			if (curItem.isOnSale && curItem.IsBuyable(-1)) {
				ret++;
			}
		}
		return ret;
	}
	
	public StoreItem GetRandomBuyable(bool excludeConsumables = false, bool excludeBucks = false) {
		var list = new List<StoreItem>();
		foreach (KeyValuePair<string, StoreItem> kvp in prodKeyToStoreItem) {
			var curItem = kvp.Value;
			// Skips unaffordable and default items, then applies the optional exclusions, and
			// finally returns a uniformly random survivor, or null when none remain.
			if (!isBuyable(curItem) || curItem.isDefault) {
				continue;
			}
			
			if (curItem is ConsumableItem && excludeConsumables) {
				continue;
			}
			
			if (curItem.GetCurrencyUsed() == InventoryManager.ComsumableType.Bucks && excludeBucks) {
				continue;
			}
			
			list.Add(curItem);
		}
		if (list.Count == 0) {
			return null;
		}
		
		int rand = UnityEngine.Random.Range(0, list.Count);
		
		return list[rand];
	}
}
