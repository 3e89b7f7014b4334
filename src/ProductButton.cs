using UnityEngine;

/// <summary>
/// One row of the store list (ProductPanel): shows a product and buys, equips or (through a
/// ProductButtonBehavior) acts on it when its buy button is clicked.
/// </summary>
public class ProductButton : ItemButton
{
	public StoreItem product;

	public UILabel nameLabel;
	public UILabel descriptionLabel;
	public UILabel priceLabel;
	public UILabel buyLabel;
	public UITexture iconTexture;
	public InAppPriceDisplay iapPriceDisplay;

	private ProductPanel panel;
	private ProductButtonBehavior[] behaviors = new ProductButtonBehavior[0];

	public void Init(StoreItem item, ProductPanel ownerPanel)
	{
		product = item;
		panel = ownerPanel;

		behaviors = GetComponents<ProductButtonBehavior>();
		foreach (ProductButtonBehavior behavior in behaviors)
		{
			behavior.productButton = this;
			behavior.InitButtonBehavior();
		}

		if (iconTexture != null)
		{
			Texture2D icon = product.GetButtonIcon();
			if (icon != null)
			{
				iconTexture.mainTexture = icon;
			}
		}

		UpdateButton();
	}

	public void UpdateButton()
	{
		if (product == null)
		{
			return;
		}

		if (nameLabel != null)
		{
			nameLabel.text = product.productName;
		}
		if (descriptionLabel != null)
		{
			descriptionLabel.text = product.GetDescription();
		}

		// In-app items show the store's price (InAppPriceDisplay fills it in once known).
		if (priceLabel != null)
		{
			priceLabel.text = product.usesInGameCurrency ? product.GetPriceString() : product.priceString;
		}
		if (iapPriceDisplay != null)
		{
			iapPriceDisplay.ProductIdentifier = product.usesInGameCurrency ? null : product.productKey;
		}

		if (buyLabel != null)
		{
			if (product.isEquipped())
			{
				buyLabel.text = "EQUIPPED";
			}
			else if (product.isEquippable())
			{
				buyLabel.text = "EQUIP";
			}
			else
			{
				buyLabel.text = "BUY";
			}
		}

		foreach (ProductButtonBehavior behavior in behaviors)
		{
			behavior.UpdateButtonBehavior();
		}
	}

	/// <summary>
	/// A tap on the row itself (when it has the collider) works as its buy button.
	/// </summary>
	void OnClick()
	{
		BuyClicked();
	}

	/// <summary>
	/// Owned equipment is equipped; coin items are bought when affordable; in-app items go to the
	/// store's billing.
	/// </summary>
	public void BuyClicked()
	{
		foreach (ProductButtonBehavior behavior in behaviors)
		{
			if (behavior.overridesBuyAction)
			{
				behavior.OverrideBuyClick();
				return;
			}
		}

		if (product.isEquippable())
		{
			InventoryManager.instance.EquipItem(product, false);
			Refresh();
			return;
		}

		if (!product.usesInGameCurrency)
		{
			InAppPurchase.instance.StartPurchase(product, Refresh, null, "Store");
			return;
		}

		if (!StoreManager.instance.canPurchase(product))
		{
			return;
		}

		if (InventoryManager.GetConsumableCount(product.GetCurrencyUsed()) >= product.GetCurrentPrice())
		{
			SoundManager.instance.PlaySoundFromResources("Sounds/GUI/SndGUI_buy", false, 1f, false);
			StoreManager.instance.purchaseItem(product, InventoryManager.PurchaseType.InGameCurrency);
			if (product is EquipableItem)
			{
				InventoryManager.instance.EquipItem(product, false);
			}
			KeychainPrefs.Save();
			StatsTracking.logEvent("Purchases", "Bought", product.productKey + "_InGameCash");
			Refresh();
		}
		else
		{
			ObjectBroker.Get<Dialog>().ShowOk("Need more cash!", "Play some elite levels to earn more cash!", "OK");
		}
	}

	private void Refresh()
	{
		if (panel != null)
		{
			panel.RefreshButtons();
		}
		else
		{
			UpdateButton();
		}
	}
}
