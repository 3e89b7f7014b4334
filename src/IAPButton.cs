/*
 * Drives one store button. It fills the name, price, description and sale sticker from a
 * StoreItem, or works instead as a ruby-to-coins converter or an earn-coins button. SetIAPProduct
 * stores the item and refreshes the labels, and the display is refreshed again whenever the owning
 * panel becomes active. OnClick routes the tap to the offerwall, the conversion or IAPPanel's
 * purchase flow, depending on the button's mode.
 */
using UnityEngine;

public class IAPButton : MonoBehaviour
{
	public UILabel productNameLabel;
	public UILabel productDescriptionLabel;
	public UILabel productPriceLabel;
	public InAppPriceDisplay iapPriceDisplay;
	public UISprite saleSprite;
	public IAPPanel iapPanel;

	public bool isConvertCoins;

	/// <summary>
	/// Null until SetIAPProduct is called; until then UpdateDisplay leaves the labels untouched
	/// unless isConvertCoins is set.
	/// </summary>
	private StoreItem currentStoreItem;
	
	/// <summary>
	/// Set only by MakeEarnCoinsButton and never cleared, so once it is set every click opens the
	/// offerwall.
	/// </summary>
	private bool isEarnCoins = false;
	
	public UITexture iconSprite;
	public Texture earnCoinsTexture;
	
	void Start()
	{
		PanelActiveUtil.AddObserver(gameObject, OnPanelActive);
	}
	
	void OnDestroy()
	{
		PanelActiveUtil.RemoveObserver(gameObject, OnPanelActive);
	}
	
	void OnPanelActive(bool isActive)
	{
		if(isActive)
		{
			UpdateDisplay();
		}
	}
	
	public void SetIAPProduct(StoreItem item)
	{
		currentStoreItem = item;
		UpdateDisplay();
		// The price display gets appleProductId on Amazon and googleProductId on Google; on other
		// platforms its identifier is left as it was.
		if("Amazon" == GameConstants.app_platform && iapPriceDisplay != null)
		{
			iapPriceDisplay.ProductIdentifier = item.appleProductId;
		}
		else if("Google" == GameConstants.app_platform && iapPriceDisplay != null)
		{
			iapPriceDisplay.ProductIdentifier = item.googleProductId;
		}
	}
	
	private void UpdateDisplay()
	{
		if (isConvertCoins)
		{
			productNameLabel.text = "Ruby To Coins";
			productPriceLabel.text = "1";
			productDescriptionLabel.text = (int)GameParameters.coinsPerRuby + " Coins";
			saleSprite.enabled = false;
		}
		else if(currentStoreItem != null)
		{
			// An earn-coins item keeps the earn-coins look instead of showing store data.
			if (currentStoreItem.productKey == "EarnCoinsIAP")
			{
				MakeEarnCoinsButton();
			}
			else
			{
				StoreManager.instance.UpdateCloudPrices(currentStoreItem);
			
				productNameLabel.text = currentStoreItem.productName;
				productPriceLabel.text = currentStoreItem.priceString;
				if(productDescriptionLabel != null)
				{
					productDescriptionLabel.text = currentStoreItem.GetDescription();
				}
				saleSprite.enabled = currentStoreItem.isOnSale;
				
				//don't show sale sticker if already bought
				if (currentStoreItem.productKey == "DoubleCoinsIAP"
					&& InventoryManager.instance.IsDoubleEarnedCoinsBought())
				{
					saleSprite.enabled = false;
				}
			}
		}
	}
	
	private void OnClick()
	{
		if(isEarnCoins)
			iapPanel.offerwallDialog.Show();
		else if (isConvertCoins)
		{
			int currentRubys = InventoryManager.GetConsumableCount(InventoryManager.ComsumableType.Bucks);
			// With no rubies left, the panel from IAPPanel.instance is dismissed and
			// IAPPanel.rubyInstance is shown instead of converting.
			if (currentRubys > 0)
			{
				DoRubyConversion();
			}
			else
			{
				IAPPanel.instance.Dismiss();
				IAPPanel.rubyInstance.Show();
			}
		}
		else
		{
			iapPanel.DoPurchase(currentStoreItem);
		}
	}
	
	public void MakeEarnCoinsButton()
	{
		// Removes any InAppPriceDisplay on this object before the price label is set to TAP.
		Destroy(GetComponent<InAppPriceDisplay>());
		
		isEarnCoins = true;
		if ( productNameLabel != null )
		{
			productNameLabel.text = "Earn Coins";
		}				
		
		if ( productDescriptionLabel != null && currentStoreItem != null )
		{
			// The description is only set once a product is known; IAPPanel may call this before
			// any product is set.
			productDescriptionLabel.text = currentStoreItem.productDesc;
		}
		
		if ( productPriceLabel != null )
		{
			productPriceLabel.text = "TAP"; 
		}
		
		if ( iconSprite != null && earnCoinsTexture != null )
		{
			iconSprite.mainTexture = earnCoinsTexture;
		}
		
		if ( saleSprite != null )
			saleSprite.enabled = false;
	}
	
	private void DoRubyConversion()
	{
		// One Bucks consumable buys coinsPerRuby coins, cast to int: 100.0 gives +100 coins and -1
		// Bucks, while 99.9 would give 99 coins.
		InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Coins, (int)GameParameters.coinsPerRuby, InventoryManager.TransactionType.IAP);
		InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Bucks, -1, InventoryManager.TransactionType.Spent);
		
		Yerdy.EarnedCurrency(YerdyHandler.CurrencyDict(0, (int)GameParameters.coinsPerRuby));
		Yerdy.PurchasedItem("ConvertedCoins", YerdyHandler.CurrencyDict(1, 0), false);
		
		// A persistent conversion counter is incremented once per conversion and reported in
		// buckets through StatsTracking.ToRange.
		int numConv = KeychainPrefs.GetInt("cOin2RubyTx", 0);
		numConv++;
		KeychainPrefs.SetInt("cOin2RubyTx", numConv);
		StatsTracking.logEvent("CoinToRuby", "Conversions2Date", StatsTracking.ToRange(numConv, StatsTracking.playTimeMinuteBuckets));
	}
}
