/*
 * Bundle store item. CompletePurchase grants the soft and premium currency amounts as IAP
 * transactions, then each award item as a bundle purchase, and finally records the bundle itself
 * as purchased.
 */
using UnityEngine;
public class ProductBundle : StoreItem
{
	public int softCurrencyAmount;
	public int premiumCurrencyAmount;
	public StoreItem[] productAwards;
	public int[] productCounts;
	public bool canBuyMultiple;
	public void CompletePurchase()
	{
		Debug.Log(string.Concat(new object[]
		{
			"ProductBundle.CompletePurchase() Purchasing ProductBundle ",
			base.name,
			", curr1: ",
			this.softCurrencyAmount,
			", curr2: ",
			this.premiumCurrencyAmount
		}));
		InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Coins, this.softCurrencyAmount, InventoryManager.TransactionType.IAP, true);
		InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Bucks, this.premiumCurrencyAmount, InventoryManager.TransactionType.IAP, true);
		StoreItem[] array = this.productAwards;
		// Null award entries are logged and skipped so the rest of the bundle is still granted.
		// productCounts is not read here, so each award is purchased once.
		for (int i = 0; i < array.Length; i++)
		{
			StoreItem storeItem = array[i];
			if (storeItem == null)
			{
				Debug.LogError("Why the fuck is a prod null?");
			}
			else
			{
				Debug.Log("ProductBundle.CompletePurchase() Adding product: " + storeItem.productKey);
				InventoryManager.instance.PurchaseItem(storeItem, InventoryManager.PurchaseType.Bundle);
			}
		}
		// The bundle itself is recorded last, after every award.
		InventoryManager.instance.PurchaseItem(this, InventoryManager.PurchaseType.Bundle);
	}
}
