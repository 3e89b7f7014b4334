/// <summary>
/// Store configuration and purchase rules for this game, built on StoreManager and backed by
/// InventoryManager. A purchase priced in in-game currency deducts that currency, reports the sale
/// to Yerdy, and then hands the item to InventoryManager.PurchaseItem.
/// </summary>
public class VersusStoreManager : StoreManager {

	public VersusStoreManager() {}

	public override string STORE_ROOT_PATH() {
		return "Products";
	}
	
	public override string DLC_CLOUD_BUCKET () {
		return "BrinerexExplosios";
	}
	
	public override bool DLC_ENABLED () {
		return false;
	}
	
	public override string CURRENCY_NAME () {
		return "Rings";
	}

	void Start() {
		InitStoreManager();	
	}
	
	protected override void InitializePreview(){
	}

	
	public override void UpdateConsumableValues() {
	}
	
	/// <summary>
	/// Reports only the Coins count, even for items priced in another currency.
	/// </summary>
	public override int GetCurrentBalance() {
		return InventoryManager.GetConsumableCount(InventoryManager.ComsumableType.Coins);
	}

	public override bool isOwned(StoreItem storeItem) {
		// Consumables and upgrades never count as owned, so canPurchase keeps allowing them to be
		// bought.
		if (storeItem is ConsumableItem || storeItem is UpgradeItem) {
			return false;
		}
		
		return InventoryManager.instance.GetItemCount(storeItem.productKey) > 0;
	}
	
	public override bool canPurchase(StoreItem storeItem) {
		if (storeItem.isConsumable) {
			return true;
		}
		if (isOwned(storeItem)) {
			return false;
		}
		return true;
	}
	
	public override bool isEquipped(StoreItem storeItem) {
		return InventoryManager.instance.IsEquipped(storeItem);
	}
	
	public override void purchaseItem(StoreItem storeItem, InventoryManager.PurchaseType purchaseType) {
		CheckStoreAchievements(storeItem, purchaseType);
		if (storeItem.usesInGameCurrency) {
			int sPrice = storeItem.GetCurrentPrice(this);	
			InventoryManager.ComsumableType currency = storeItem.GetCurrencyUsed();
			// The price is deducted by adding a negative count.
			InventoryManager.instance.AddItemCount(currency, -sPrice, InventoryManager.TransactionType.Spent, true);
			string iName = storeItem.productKey;
			if (storeItem is UpgradeItem) {
				UpgradeItem uItem = (UpgradeItem)storeItem;
				// Upgrades are reported per level: key K at level 2 becomes "K_2".
				iName = iName +"_"+ uItem.GetCurrentUpdateLevel();
			}

			int purchasedBucks = 0;
			int purchasedCoins = 0;
			// Only the slot matching the currency receives the price. If the currency is neither
			// Bucks nor Coins, both amounts stay 0.
			if (currency == InventoryManager.ComsumableType.Bucks) {
				purchasedBucks = sPrice;
			}
			if (currency == InventoryManager.ComsumableType.Coins) {
				purchasedCoins = sPrice;
			}
			
			Yerdy.PurchasedItem(iName, YerdyHandler.CurrencyDict(purchasedBucks, purchasedCoins), storeItem.isOnSale);
		}

		// Runs for every purchase. Items not using in-game currency skip the deduction and the
		// Yerdy report.
		InventoryManager.instance.PurchaseItem(storeItem, purchaseType);
	}
	
	public override void SaveEquippedItem(StoreItem storeItem) {
		// Items that are not EquipableItem are ignored.
		if (storeItem is EquipableItem) {
			InventoryManager.instance.EquipItem(storeItem, false);
		}
	}
	
	private void CheckStoreAchievements(StoreItem storeItem, InventoryManager.PurchaseType purchaseType) {
	}
}
