/*
 * Shows the weapon a level needs and lets the player buy it with coins or through an in-app
 * purchase. Show stores the gun and the destination level, fills the text, price and icon, then
 * reveals the children. Both purchase routes end in GunPurchased, which equips the gun, shows
 * LevelInfoPanel for the stored level and hides the panel. When coins fall short, the dialog's Buy
 * Now choice starts the purchase a few frames later.
 */
using System.Collections;
using UnityEngine;


public class BuyGunPanel : MonoBehaviour
{
	public UITexture gunTexture;
	
	public UILabel priceLabel;

	public UILabel youNeedLabel;

	public InAppPriceDisplay priceDisplayScript;

	public string defaultYouNeedText = "For this mission you need the following weapon";

	private GunEquippable requiredGun;

	private LevelDetails targetLevel;

	public void PlayChaching()
	{
		SoundManager.instance.PlaySoundFromResources("Sounds/GUI/SndGUI_buy", false, 1f, false);
	}

	private void Awake()
	{
		ObjectBroker.Register(this);
		// The panel starts hidden; Show must run first so requiredGun and targetLevel are set
		// before any buy button is used.
		Hide();
	}
	
	private void Start()
	{
	}
	
	public void Show(GunEquippable gun, LevelDetails gotoLevelOnPurchase)
	{
		this.requiredGun = gun;
		targetLevel = gotoLevelOnPurchase;

		if (gun.overrideUseDesc)
		{
			youNeedLabel.text = gun.productDesc;
		}
		else
		{
			youNeedLabel.text = defaultYouNeedText;
		}

		priceDisplayScript.ProductIdentifier = gun.appleProductId;
		priceLabel.text = gun.GetCurrentPrice().ToString();
		
		Texture2D equipButtonIcon = gun.GetButtonIcon();
		if (equipButtonIcon && gunTexture)
		{
			gunTexture.mainTexture = equipButtonIcon;
			gunTexture.gameObject.layer = gameObject.layer;
		}
		gunTexture.MakePixelPerfect();
		
		NGUITools.SetActiveChildren(gameObject, true, false);
	}
	
	public void Hide()
	{
		NGUITools.SetActiveChildren(gameObject, false, false);
	}

	public void GunPurchased()
	{
		InventoryManager.instance.EquipItem(requiredGun, false);
		ObjectBroker.Get<WorldSelect>().ResetCameraSize();
		ObjectBroker.Get<LevelInfoPanel>().Show(targetLevel, true);
		Hide();
	}
	
	public void BuyIapClicked()
	{
		InAppPurchase.instance.StartPurchase(requiredGun, new InAppPurchase.OnPurchaseSuccessfull(GunPurchased), null, "BuyWeaponPanel");
	}

	private IEnumerator DelayedIAP()
	{
		// the store kit wrapper needs a long delay before the panel will show on an iPad
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		
		InAppPurchase.instance.StartPurchase(requiredGun, new InAppPurchase.OnPurchaseSuccessfull(GunPurchased), null, "BuyWeaponPanel");
	}

	public void BuyClicked()
	{
		// A balance equal to the price is enough: with 500 coins and a price of 500 the coin
		// purchase goes ahead.
		if (InventoryManager.GetConsumableCount(InventoryManager.ComsumableType.Coins) >= requiredGun.GetCurrentPrice())
		{
			PlayChaching();
			StoreManager.instance.purchaseItem(requiredGun, InventoryManager.PurchaseType.InGameCurrency);
			// Saves the stored data right after the coin purchase, before GunPurchased opens the
			// level panel.
			KeychainPrefs.Save();
			GunPurchased();
			StatsTracking.logEvent("Purchases", "Bought", requiredGun + "_InGameCash");
		}
		else
		{
			ObjectBroker.Get<Dialog>().ShowYesNo("Need more cash!", "Go back and play some elite levels to earn more cash, or buy through in app purchase now!", "Buy Now", "Cancel", new System.Action(DelayedIAPCall), null, false, true);
		}
	}


	private void DelayedIAPCall()
	{
		StartCoroutine(DelayedIAP());
	}
}
