/*
 * Base store product data, with pricing, ownership and buyability rules that defer to
 * StoreManager, InventoryManager and FetchPrices for live state. Prices are refreshed through
 * UpdateCloudPrices each time they are read. Items sort by displayOrder, and subclasses override
 * the description, price and currency lookups.
 */
using System;
using UnityEngine;
public class StoreItem : MonoBehaviour, IComparable
{
	public enum ActionType
	{
		None,
		Offers,
		FacebookConnect
	}
	public string productKey;
	public string productName;
	public string productDesc;
	public string lockedDesc;
	public string alreadyBoughtDesc;
	public GameObject buttonPrefab;
	public StoreManager.CategoryType myCategory;
	public string subCategory;
	public float displayOrder;
	public int regularPrice;
	[HideInInspector]
	public int salePrice;
	public bool isOnSale;
	public string saleDesc;
	public string priceString;
	public bool isInventoried;
	public bool isVisible = true;
	public bool isDefault;
	public bool isFeatured;
	public bool isHiddenIfOwned;
	public bool isNoAds;
	public bool isSimpleOffOn;
	public StoreItem.ActionType actionType;
	public string appleProductId;
	public string googleProductId;
	public Texture2D buttonIcon;
	public string buttonIconPath;
	public Texture2D buttonIconLocked;
	public bool isConsumable;
	public int unlockedAtLevel;
	public Achievement unlockWithAchievement;
	public bool allowPriceColoring = true;
	public Color uncolouredPriceColor = Color.yellow;
	public Color affordablePriceColor = Color.green;
	public Color unaffordablePriceColor = Color.red;
	public Color featuredPriceColor = Color.blue;
	public bool usesInGameCurrency = true;
	public InventoryManager.ComsumableType currencyUsed = InventoryManager.ComsumableType.Coins;
	private void Start()
	{
	}
	public virtual string GetDescription()
	{
		return this.productDesc;
	}
	public virtual string GetLockedDescription()
	{
		return this.lockedDesc;
	}
	public virtual int GetCurrentPrice()
	{
		return this.GetCurrentPrice(StoreManager.instance);
	}
	/// <summary>
	/// Cloud prices are refreshed first, so the sale check and the price returned follow that
	/// refresh.
	/// </summary>
	public virtual int GetCurrentPrice(StoreManager storeManager)
	{
		storeManager.UpdateCloudPrices(this);
		if (this.isOnSale)
		{
			return this.salePrice;
		}
		return this.regularPrice;
	}
	public virtual InventoryManager.ComsumableType GetCurrencyUsed()
	{
		return this.currencyUsed;
	}
	/// <summary>
	/// Orders items ascending by displayOrder, and equal orders compare as 0. A non-StoreItem
	/// argument throws InvalidCastException, and null throws NullReferenceException.
	/// </summary>
	public int CompareTo(object otherObj)
	{
		StoreItem storeItem = (StoreItem)otherObj;
		if (this.displayOrder > storeItem.displayOrder)
		{
			return 1;
		}
		if (this.displayOrder < storeItem.displayOrder)
		{
			return -1;
		}
		return 0;
	}
	/// <summary>
	/// A currency of -1, the default, skips the affordability check.
	/// </summary>
	public bool IsBuyable(int currency = -1)
	{
		// A FetchPrices entry for productKey that is marked invisible blocks buying before any
		// other check runs.
		if (FetchPrices.GetProdNameToPrice != null && FetchPrices.GetProdNameToPrice.ContainsKey(this.productKey) && !FetchPrices.GetProdNameToPrice[this.productKey].isVisible)
		{
			return false;
		}
		// Example: with currency 100 and regularPrice 150, an item on sale at 80 passes this
		// check, and an item not on sale returns false.
		if (currency > -1)
		{
			if (!this.isOnSale || this.salePrice > currency)
			{
				if (this.regularPrice > currency)
				{
					return false;
				}
			}
		}
		// Default items, hidden items and items tied to an achievement are never buyable, whatever
		// the price.
		if (this.isDefault || !this.isVisible || this.unlockWithAchievement != null)
		{
			return false;
		}
		// An upgrade is buyable while levels remain (inventory count below levelBoosts.Length)
		// and, when a currency is given, while the current level's price fits it.
		if (this is UpgradeItem)
		{
			UpgradeItem upgradeItem = (UpgradeItem)this;
			int itemCount = InventoryManager.instance.GetItemCount(upgradeItem.upgradableType);
			if (currency > -1)
			{
				return itemCount < upgradeItem.levelBoosts.Length && upgradeItem.GetCurrentPrice(StoreManager.instance) <= currency;
			}
			return itemCount < upgradeItem.levelBoosts.Length;
		}
		else
		{
			if (this is EquipableItem)
			{
				return !StoreManager.instance.isOwned(this) && !this.isDefault;
			}
			return true;
		}
	}
	/// <summary>
	/// An incomplete linked achievement blocks equipping; otherwise only EquipableItems that are
	/// default or owned qualify.
	/// </summary>
	public virtual bool isEquippable()
	{
		if (this.unlockWithAchievement && !this.unlockWithAchievement.IsCompleted())
		{
			return false;
		}
		if (this.isDefault || StoreManager.instance.isOwned(this))
		{
			if (this is EquipableItem)
			{
				return true;
			}
		}
		return false;
	}
	public bool isEquipped()
	{
		return StoreManager.instance.isEquipped(this);
	}
	/// <summary>
	/// Boards defer to their bundle-aware check; any other item counts as owned if it is the no-ads
	/// item and no-ads is purchased, if it is a default, or if StoreManager owns it.
	/// </summary>
	public bool isOwned()
	{
		if (this is BoardItem)
		{
			return ((BoardItem)this).isBoardOwned();
		}
		return (this.isNoAds && InventoryManager.instance.IsNoAdsPurchased()) || this.isDefault || StoreManager.instance.isOwned(this);
	}
	public virtual string GetInventoryText()
	{
		if (this.isInventoried)
		{
			return "You have: " + InventoryManager.instance.GetItemCount(this.productKey);
		}
		return string.Empty;
	}
	public virtual string GetPriceString()
	{
		return this.GetCurrentPrice().ToString();
	}
	/// <summary>
	/// The assigned texture is used first; otherwise buttonIconPath is loaded from Resources, and
	/// the result is null when the path is null or nothing loads.
	/// </summary>
	public Texture2D GetButtonIcon()
	{
		if (this.buttonIcon)
		{
			return this.buttonIcon;
		}
		if (this.buttonIconPath != null)
		{
			return Resources.Load(this.buttonIconPath, typeof(Texture2D)) as Texture2D;
		}
		return null;
	}
}
