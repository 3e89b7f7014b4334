/*
 * Leveled upgrade whose current level is the inventory count for upgradableType. That level
 * indexes levelCosts, levelCurrency and levelDescriptions. Once it reaches levelCosts.Length the
 * item is maxed: priced 0 in Coins and described by maxUpgradeString.
 */
using UnityEngine;
public class UpgradeItem : StoreItem
{
	public InventoryManager.UpgradeableType upgradableType;
	public float[] levelBoosts;
	public float defaultBoost;
	public int[] levelCosts;
	public InventoryManager.ComsumableType[] levelCurrency;
	public string[] levelDescriptions;
	public string maxUpgradeString;
	public StoreItem relatedStoreItem;
	private void Awake()
	{
		base.isConsumable = false;
	}
	public int GetCurrentUpdateLevel()
	{
		return InventoryManager.instance.GetItemCount(this.upgradableType);
	}
	public override string GetDescription()
	{
		int currentUpdateLevel = this.GetCurrentUpdateLevel();
		// levelDescriptions and levelCurrency need at least as many entries as levelCosts, because
		// any level below that length indexes them. Example: with three costs, level 2 shows the
		// third description and level 3 shows the max string.
		if (currentUpdateLevel < this.levelCosts.Length)
		{
			return this.levelDescriptions[currentUpdateLevel];
		}
		return this.maxUpgradeString;
	}
	public override int GetCurrentPrice(StoreManager storeManager)
	{
		storeManager.UpdateCloudPrices(this);
		int currentUpdateLevel = this.GetCurrentUpdateLevel();
		if (currentUpdateLevel < this.levelCosts.Length)
		{
			return this.levelCosts[currentUpdateLevel];
		}
		return 0;
	}
	public override InventoryManager.ComsumableType GetCurrencyUsed()
	{
		int currentUpdateLevel = this.GetCurrentUpdateLevel();
		if (currentUpdateLevel < this.levelCosts.Length)
		{
			return this.levelCurrency[currentUpdateLevel];
		}
		return InventoryManager.ComsumableType.Coins;
	}
	public bool IsMaxed()
	{
		int currentUpdateLevel = this.GetCurrentUpdateLevel();
		return currentUpdateLevel >= this.levelCosts.Length;
	}
}
