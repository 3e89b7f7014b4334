/*
 * A three-bundle weapon store panel whose prices follow each item's own currency and which
 * recolors itself when the wallet changes. UpdateWeapon loads the three sorted store items for a
 * consumable type and fills the labels; it does no showing, hiding or pausing. Registered as an
 * inventory listener for coins and bucks and as an in-app purchase listener, it refreshes the
 * price colors whenever a balance changes. Each BuySlot method records its tier and calls BuyItem,
 * which buys, tells the WeaponSelectDialog which weapon was bought, logs an event and runs the
 * callback; when funds are short it opens the ruby or coin purchase panel according to the first
 * item's currency.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BuyWeaponPanelNew : InventoryListener 
{
	public UILabel buyQtyLabel1;
	public UILabel buyQtyLabel2;
	public UILabel buyQtyLabel3;
	public UILabel buyCostLabel1;
	public UILabel buyCostLabel2;
	public UILabel buyCostLabel3;
	public UISprite coinSprite1;
	public UISprite coinSprite2;
	public UISprite coinSprite3;
	bool usesRubies = false;

	GrenadeManager.GrenadeType? currentWeapon;
	List<ConsumableItem> storeItems;

	Action onBuy;
	public WeaponSelectDialog weaponSelect;
	/// <summary>
	/// Slot number, 1 to 3, from the last BuySlot call; sent as the tier value of the purchase
	/// event.
	/// </summary>
	private int weaponTierBought;
	
	void Start()
	{
		// Both currencies are watched because the bundles may be priced in either; OnDestroy
		// removes these same subscriptions.
		InAppPurchase.OnPurchaseListener += new Action(UpdatePriceLabelColors);
		InventoryManager.instance.RegisterInventoryListener(InventoryManager.ComsumableType.Coins, this);
		InventoryManager.instance.RegisterInventoryListener(InventoryManager.ComsumableType.Bucks, this);
	}
	
	void OnDestroy() 
	{
		// A new delegate for the same target and method compares equal, so this removes the one
		// added in Start.
		InAppPurchase.OnPurchaseListener -= new Action(UpdatePriceLabelColors);
		InventoryManager.instance.UnregisterInventoryListener(InventoryManager.ComsumableType.Coins, this);
		InventoryManager.instance.UnregisterInventoryListener(InventoryManager.ComsumableType.Bucks, this);
	}
	/// <summary>
	/// Any change to a watched balance recolors the prices; the count itself is not used.
	/// </summary>
	public override void UpdateInventory (int count) 
	{
		UpdatePriceLabelColors();
	}
	public void UpdateWeapon(GrenadeManager.GrenadeType weapon, InventoryManager.ComsumableType consumableType, Action onBuyCallback = null)
	{
		// don't do anything if it's the same weapon
		if (currentWeapon.HasValue && (currentWeapon.Value == weapon))
		{
			return;
		}
		
		storeItems = GetStoreItems(consumableType);
		currentWeapon = weapon;
		onBuy = onBuyCallback;
		
		// The panel has three fixed slots; GetStoreItems trims extras, so this fails only when
		// fewer than three match.
		if (storeItems.Count != 3)
		{
			Debug.LogError("Attempted to open BuyWeaponPanel with ConsumableType '" + consumableType.ToString() + "' for which 3 ConsumableItems could NOT be found");
			return;
		}
		
		
		//prices are [0], [1], [2]
		ConsumableItem item = storeItems[0];
		buyCostLabel1.text = storeItems[0].GetCurrentPrice().ToString();
		buyQtyLabel1.text = storeItems[0].numberOfConsumables.ToString();
		buyCostLabel2.text = storeItems[1].GetCurrentPrice().ToString();
		buyQtyLabel2.text = storeItems[1].numberOfConsumables.ToString();
		buyCostLabel3.text = storeItems[2].GetCurrentPrice().ToString();
		buyQtyLabel3.text = storeItems[2].numberOfConsumables.ToString();
		UpdatePriceLabelColors();
	}
	
	public int GetBundle1Qty()
	{
		// Throws if storeItems has not been loaded or holds no items.
		return (storeItems[0].numberOfConsumables);
	}

	public void UpdatePriceLabelColors()
	{
		// For some reason this method gets called before Show().
		// To keep it from throwing errors, this condition is needed. 
		if (storeItems == null || storeItems[0] == null)
		{
			return;
		}
		// Each price is checked against the balance of that item's own currency, so coin and gem
		// bundles are colored against the right wallet.
		if (storeItems[0].GetCurrentPrice() > InventoryManager.GetConsumableCount(storeItems[0].currencyUsed))
		{
			buyCostLabel1.color = Color.red;
		} else {
			buyCostLabel1.color = Color.white;
		}
		if (storeItems[1].GetCurrentPrice() > InventoryManager.GetConsumableCount(storeItems[1].currencyUsed))
		{
			buyCostLabel2.color = Color.red;
		} else {
			buyCostLabel2.color = Color.white;
		}
		if (storeItems[2].GetCurrentPrice() > InventoryManager.GetConsumableCount(storeItems[2].currencyUsed))
		{
			buyCostLabel3.color = Color.red;
		} else {
			buyCostLabel3.color = Color.white;
		}
		// update store currency symbol 
		if (storeItems[0].currencyUsed == InventoryManager.ComsumableType.Bucks)
		{
			coinSprite1.spriteName = "Gem";
			coinSprite2.spriteName = "Gem";
			coinSprite3.spriteName = "Gem";
		} else {
			coinSprite1.spriteName = "coin";
			coinSprite2.spriteName = "coin";
			coinSprite3.spriteName = "coin";
		}
	}
	
	void BuySlot1()
	{
		// Tier is set before the purchase so the logged event names the slot that was pressed.
		weaponTierBought = 1;
		BuyItem(storeItems[0]);
	}
	
	void BuySlot2()
	{
		weaponTierBought = 2;
		BuyItem(storeItems[1]);
	}
	
	void BuySlot3()
	{
		weaponTierBought = 3;
		BuyItem(storeItems[2]);
	}
	
	List<ConsumableItem> GetStoreItems(InventoryManager.ComsumableType consumableType)
	{
		// The same selection as the slide-out panel uses: matching consumables, sorted, trimmed to
		// three from the end.
		List<StoreItem> allStoreItems = StoreManager.instance.GetStoreItems();
		List<ConsumableItem> associatedItems = new List<ConsumableItem>(3);
		foreach(StoreItem storeItem in allStoreItems)
		{
			ConsumableItem consumable = storeItem as ConsumableItem;
			if (consumable == null)
			{
				continue;
			}
			if (consumable.consumableType == consumableType)
			{
				associatedItems.Add(consumable);
			}
		}
		associatedItems.Sort();
		
		// make sure there are only 3 supported!
		while (associatedItems.Count > 3)
		{
			associatedItems.RemoveAt(associatedItems.Count - 1);
		}
		return associatedItems;
	}
	
	bool CanBuyItem(ConsumableItem item)
	{
		// can ALWAYS buy items that use real currency
		if (!item.usesInGameCurrency)
		{
			return true;
		}
		
		//conditionally buy in-game items
		InventoryManager.ComsumableType InventoryType = item.currencyUsed;
		int currencyOnHand = InventoryManager.instance.GetItemCount(InventoryType);
		return (currencyOnHand >= item.GetCurrentPrice());
	}
	
	void BuyItem(ConsumableItem item)
	{
		if (CanBuyItem(item))
		{
			StoreManager.instance.purchaseItem(item, InventoryManager.PurchaseType.InGameCurrency);
			// Tells the weapon select dialog which grenade type was just stocked.
			weaponSelect.lastBoughtWeapon = GrenadeManager.ConsumableToGrenade(item.consumableType);
			LifetimeStatsTracker.instance.IncrementGoodsPurchased();
			// The event name carries the consumable type, e.g. PurchasedConsumable_Mallets with
			// tier 1 for the first slot.
			StatsTracking.logEvent("PurchasedConsumable_" + item.consumableType.ToString(), "tier", weaponTierBought.ToString());
			
			if (item.consumableType == InventoryManager.ComsumableType.Mallets)
			{
				SoundManager.instance.PlaySoundFromResources("Sounds/Game/SndGame_thor_on_off", false, 1f, true);
			}
			// process call back
			if (onBuy != null)
				onBuy();
		} else {
			// Short of funds: the first item's currency decides which top-up panel opens, the ruby
			// panel for Bucks, the coin panel otherwise.
			if (storeItems[0].currencyUsed == InventoryManager.ComsumableType.Bucks)
			{
				IAPPanel.rubyInstance.Show(true);
			} else {
				// show prompt about lacking in-game funds
				IAPPanel.instance.Show(true);
			}
		}
	}
}
