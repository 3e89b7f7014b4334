/*
 * Drives a weapon or power-up selection carousel. The WeaponButtonNew centered by UICenterOnChild
 * decides the labels, the buy or unlock panel, the upgrade display, and whether Select is enabled.
 * Instances are told apart by "Powerup" in the object name. ShowWeaponSelectDialog slides the
 * panel in, centers on the current weapon and pauses time. Selecting, going back, or re-tapping a
 * stocked centered item slides the panel out, with Hide as the tween's finish callback. Upgrades
 * and unlocks ask for a yes/no confirmation before their Do methods charge rubies.
 */
using System;
using System.Collections;
using UnityEngine;

public class WeaponSelectDialog : Dialog
{
	public UILabel currentWeaponLabel;
	public UILabel currentWeaponDescLabel;
	public UIButton selectButton;
    public Transform anchor;
    public TweenPosition tweenPanel;
    /// <summary>
    /// WSDInstance and PSDInstance are assigned in Awake according to the object name; currInstance
    /// is assigned by ShowWeaponSelectDialog.
    /// </summary>
    public static WeaponSelectDialog WSDInstance;
    public static WeaponSelectDialog PSDInstance;
    public static WeaponSelectDialog currInstance;
	public UICenterOnChild centerOnChild;
	public BuyWeaponPanelNew weaponBuyPanel;
	public GrenadeUpgradeDisplay upgradeDisplay;
    public GameObject unlockWeaponButton;
    public UILabel unlockWeaponPrice;
	
	/// <summary>
	/// Set by OnCenterFinishedDelayed to the centered button, or to null when the centered object
	/// has no WeaponButtonNew. WeaponScrollController reads it to find the carousel position.
	/// </summary>
	[HideInInspector]
	public WeaponButtonNew currentWeaponButton;
    /// <summary>
    /// Filled in Start, and again lazily wherever it may still be null.
    /// </summary>
    WeaponButtonNew[] weaponButtons;
    public UIButtonKeys scrollController;
	
	/// <summary>
	/// Reset to None each time the dialog is shown. SelectClicked falls back to it when the
	/// centered weapon cannot be equipped.
	/// </summary>
	[HideInInspector]
	public GrenadeManager.GrenadeType lastBoughtWeapon;
    
	/// <summary>
	/// Swallows the first OnCenterFinished call after Awake, whether that call comes from the
	/// scroll view's event or from one of the direct calls in this class.
	/// </summary>
	bool blockFirstOnCenterFinish;

	public void PlayLevelUpSound()
	{
		SoundManager.instance.PlaySoundFromResources("Sounds/GUI/SndGUI_crate_award", this.audio, false);
	}

	public void PlayBuySound()
	{
		SoundManager.instance.PlaySoundFromResources("Sounds/GUI/SndGUI_buy", this.audio, false);
	}

    public void PlaySlideSound()
    {
        SoundManager.instance.PlaySoundFromResources("Sounds/GUI/SndGUI_slide2", this.audio, false);
    }
	
	private void Awake ()
	{
        base.Awake();
        if (this.name.Contains("Powerup"))
        {
            PSDInstance = this;
        }
        else
        {
            WSDInstance = this;
        }
		
		blockFirstOnCenterFinish = true;
        // The scroll view's finish event and the direct calls in ScrollToObject, ScrollToType and
        // ShowWeaponSelectDialog all go through OnCenterFinished.
        centerOnChild.onCenterFinished = OnCenterFinished;
	}

    void Start()
    {
        weaponButtons = GetComponentsInChildren<WeaponButtonNew>();
    }

    void Update()
    {
        if (IsShowing() && Application.platform == RuntimePlatform.Android && Input.GetKey(KeyCode.Escape) ||
            Application.platform == RuntimePlatform.OSXEditor && Input.GetKey(KeyCode.B))
        {
            CloseOnBack();
        }
    }

    public void ShowWeaponInfo()
    {
        Debug.Log("ShowWeaponInfo, currentWeaponButton null? " + (currentWeaponButton == null));
        if (currentWeaponButton != null)
        {
            Menu.instance.ShowWeaponLevelDialog(currentWeaponButton.grenadeType, false, true);
        }
    }

	public void OnCenterFinished(GameObject centeredOn)
	{
		if (blockFirstOnCenterFinish)
		{
			blockFirstOnCenterFinish = false;
			return;
		}

		// The real work happens one frame-end later, in the coroutine.
		StartCoroutine(OnCenterFinishedDelayed(centeredOn));
	}

    /// <summary>
    /// PlayClick clears this flag and ClickReset sets it again after four end-of-frame waits. Rapid
    /// re-centering therefore plays at most one click in that window.
    /// </summary>
    bool canPlayClick = false;

    IEnumerator ClickReset()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        canPlayClick = true;
    }

    void PlayClick()
    {
        if (canPlayClick)
        {
            SoundManager.instance.PlaySoundFromResources("Sounds/GUI/SndGUI_select", true);
            canPlayClick = false;
            StartCoroutine("ClickReset");
        }
    }
	
	IEnumerator OnCenterFinishedDelayed(GameObject centeredOn)
	{
		// Deferred to the end of the frame, after the centering has been applied.
		yield return new WaitForEndOfFrame();
		
		currentWeaponButton = centeredOn.GetComponent<WeaponButtonNew>();
		// A centered object without a WeaponButtonNew only hides Select; the labels and panels
		// keep their previous content.
		if (currentWeaponButton == null)
		{
			selectButton.gameObject.SetActiveRecursively(false);
			yield break;
		}

        PlayClick();

		// Hooks the button's inventory callback so that a stock change while it is centered
		// re-evaluates the Select button.
		currentWeaponButton.onInventoryUpdate = this.OnInventoryUpdate;
		OnInventoryUpdate();
		
		GrenadeUpgrade grenadeDetails = GrenadeUpgradeManager.instance.GetGrenadeUpgrade(currentWeaponButton.grenadeType);
		if (grenadeDetails == null)
		{
			currentWeaponLabel.text = "Not yet implemented";
			currentWeaponDescLabel.text = "Not yet implemented";
			weaponBuyPanel.gameObject.SetActiveRecursively(false);
		}
		else
		{
			currentWeaponLabel.text = grenadeDetails.grenadeName;
			currentWeaponDescLabel.text = grenadeDetails.grenadeDescription;

            // Panel choice depends on the weapon. A positive unlock price with no "Unlock" plus
            // type key shows the unlock button. Rock shows neither panel. Any other weapon shows
            // the buy panel for its consumable. For example, an unlockPrice of 0 skips the unlock
            // branch even without the key.
            if (grenadeDetails.unlockPrice > 0 && !KeychainPrefs.HasKey("Unlock" + grenadeDetails.grenadeType.ToString()))
            {
                if (unlockWeaponButton != null)
                {
                    unlockWeaponPrice.text = grenadeDetails.unlockPrice.ToString();
                    unlockWeaponButton.SetActiveRecursively(true);
                }
                weaponBuyPanel.gameObject.SetActiveRecursively(false);
            }
            else if (currentWeaponButton.grenadeType == GrenadeManager.GrenadeType.Rock)
            {
                weaponBuyPanel.gameObject.SetActiveRecursively(false);
                if (unlockWeaponButton != null)
                {
                    unlockWeaponButton.SetActiveRecursively(false);
                }
            }
            else 
            {
                if (unlockWeaponButton != null)
                {
                    unlockWeaponButton.SetActiveRecursively(false);
                }
                weaponBuyPanel.UpdateWeapon(currentWeaponButton.grenadeType, currentWeaponButton.consumableType);
                weaponBuyPanel.gameObject.SetActiveRecursively(true);
            }
        }
		
		if (upgradeDisplay != null)
		{
            upgradeDisplay.showUpgradeButton = true;
			upgradeDisplay.SwitchGrenadeType(currentWeaponButton.grenadeType);
			upgradeDisplay.UpdateDisplay();
            // Rock never offers an upgrade.
            if (currentWeaponButton.grenadeType == GrenadeManager.GrenadeType.Rock)
            {
                upgradeDisplay.HideUpgradeButton();
            }
		}

        // Buttons that have a new sprite store a seen flag under "SeenInStore" plus the type name,
        // then refresh their new banner.
        if (currentWeaponButton.newSprite != null)
        {
            KeychainPrefs.SetInt("SeenInStore" + currentWeaponButton.grenadeType.ToString(), 1);
            currentWeaponButton.UpdateNewBanner();
        }
	}

    public void OnInventoryUpdate()
    {
        // Select is shown for Rock regardless of stock, and for any other weapon only when its
        // consumable count is above zero.
        if (currentWeaponButton != null && 
                (InventoryManager.GetConsumableCount(currentWeaponButton.consumableType) > 0 || currentWeaponButton.grenadeType == GrenadeManager.GrenadeType.Rock))
		{
			selectButton.gameObject.SetActiveRecursively(true);
		}
		else
		{
			selectButton.gameObject.SetActiveRecursively(false);
		}
    }

    /// <summary>
    /// Re-tapping the centered item equips it and slides the panel out only when its consumable
    /// count is positive. Otherwise the carousel re-centers on go and updates the display at once
    /// through OnCenterFinished.
    /// </summary>
    public void ScrollToObject(GameObject go)
    {
        // if current set alraedy then leave
        if (currentWeaponButton != null && currentWeaponButton.gameObject == go && InventoryManager.GetConsumableCount(currentWeaponButton.consumableType) > 0)
        {
            GrenadeManager.instance.SwitchWeapon(currentWeaponButton.grenadeType);
            PlaySlideSound();

            tweenPanel.callWhenFinished = "Hide";
            tweenPanel.Play(false);
        }
        else
        {
            centerOnChild.CenterOnObject(go);
            
            OnCenterFinished(go);
        }
    }


    public void ScrollToType(GrenadeManager.GrenadeType scrollToWeapon)
    {
        if (weaponButtons == null)
        {
            weaponButtons = GetComponentsInChildren<WeaponButtonNew>();
        }
        // Every matching button is centered in turn, so if several buttons match, the last one
        // decides the display.
        foreach (WeaponButtonNew weaponbutton in weaponButtons)
        {
            if (weaponbutton.grenadeType == scrollToWeapon)
            {
                centerOnChild.CenterOnObject(weaponbutton.gameObject);
                
                OnCenterFinished(weaponbutton.gameObject);
            }
        }
    }

    public GameObject GetInitialFocusObject()
    {
        return selectButton.gameObject;
    }

    public void ShowWeaponSelectDialog(GrenadeManager.GrenadeType currentWeapon)
    {

        if (this.name.Contains("Powerup"))
        {
            currInstance = this;
        }
        else
        {
            currInstance = this;
        }
		lastBoughtWeapon = GrenadeManager.GrenadeType.None;
        
        // Parks the panel 1000 units down before the slide-in. Clearing callWhenFinished stops the
        // slide-in from calling Hide, which the previous close left set.
        tweenPanel.gameObject.transform.localPosition = new Vector3(0f, -1000f, 0f);
        tweenPanel.callWhenFinished = null;
        tweenPanel.eventReceiver = gameObject;
		ShowOk(this.name.Contains("Powerup") ? "Power-up Selection" : "Weapon Selection", string.Empty, "SELECT");
        PlaySlideSound();
 
        okButton.GetComponent<UIButtonKeys>().ForceSelected();
        
       

        if (weaponButtons == null)
        {
            weaponButtons = GetComponentsInChildren<WeaponButtonNew>();
        }

        foreach (WeaponButtonNew weaponbutton in weaponButtons)
        {
            if (weaponbutton.grenadeType == currentWeapon)
            {
                centerOnChild.CenterOnObject(weaponbutton.gameObject);
                
                OnCenterFinished(weaponbutton.gameObject);
            }
        }

        tweenPanel.Play(true);
        GameController.PauseTimeScale();

        // Cleared after the centering calls above, so the deferred PlayClick that comes from
        // opening finds the flag false and stays silent until ClickReset sets it again.
        canPlayClick = false;

        StartCoroutine("ClickReset");
	}

	public void UpgradeClicked()
	{
		// Compares the ruby (Bucks) balance with the upgrade price. A player who is short gets the
		// ruby purchase panel instead of the confirmation.
		if (InventoryManager.GetConsumableCount(InventoryManager.ComsumableType.Bucks) < upgradeDisplay.GetUpgradePriceRubies())
		{
			IAPPanel.rubyInstance.Show();
			return;
		}

		Dialog.Instance.ShowYesNo("Buy Upgrade", 
		                          "Upgrade weapon for " + upgradeDisplay.GetUpgradePriceRubies() + " rubies?", 
		                          "Yes", "No", DoUpgrade);
	}

	public void DoUpgrade()
	{
        upgradeDisplay.HideUpgradeButton();
		// The price is charged before the level animation starts. The event name uses the level
		// being bought: for example, current level 2 gives the suffix _3.
		InventoryManager.instance.AddItemCount(
			InventoryManager.ComsumableType.Bucks, 
				-upgradeDisplay.GetUpgradePriceRubies(), InventoryManager.TransactionType.Spent);
		GrenadeUpgrade upgrade = upgradeDisplay.GetUpgradeDetails();
		string upgText = "BoughtWeaponUgrade_" + currentWeaponButton.grenadeType.ToString() + "_" + (upgrade.GetCurrentLevel() + 1);
		Yerdy.PurchasedItem(upgText, YerdyHandler.CurrencyDict(upgradeDisplay.GetUpgradePriceRubies()));

		PlayBuySound();
		StartCoroutine(DoUpgrade(upgrade));
	}

	IEnumerator DoUpgrade(GrenadeUpgrade upgrade)
	{
        // While this is true, SelectClicked returns immediately.
        isUpgrading = true;
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

		int startLevel = upgrade.GetCurrentLevel();
		// Increments in batches of one fifteenth of the kills needed, clamped to 1..100, waiting
		// 0.21/4.5 s (about 0.047 s) of real time between batches. Real time keeps the animation
		// running while the time scale is paused. For example, 300 kills needed gives batches of
		// 20. Once fewer than the batch size remain, single increments follow with no wait until
		// the level changes.
		int killsPerLoop = Mathf.Clamp(upgrade.KillsNeededToLevel() / 15, 1, 100);
		while (upgrade.GetCurrentLevel() == startLevel)
		{
			if (upgrade.KillsNeededToLevel() >= killsPerLoop)
			{
				for (int i = 0; i < killsPerLoop; i++)
				{
					upgrade.Increment();
				}

				float startTime = Time.realtimeSinceStartup;
				while (Time.realtimeSinceStartup - startTime < 0.21f / 4.5f)
				{
					yield return new WaitForEndOfFrame();
				}
			}
			else
			{
				upgrade.Increment();
			}

			upgradeDisplay.UpdateDisplay();
		}

		PlayLevelUpSound();
        upgradeDisplay.showUpgradeButton = true;
		upgradeDisplay.UpdateDisplay();
        isUpgrading = false;
	}
	
	public void UnlockWeapon()
	{
		// Same ruby check as UpgradeClicked, this time against the unlock price.
		if (InventoryManager.GetConsumableCount(InventoryManager.ComsumableType.Bucks) < upgradeDisplay.GetUpgradeDetails().unlockPrice)
		{
			IAPPanel.rubyInstance.Show();
			return;
		}
		
		Dialog.Instance.ShowYesNo("Unlock Weapon", 
		                          "Unlock weapon for " + upgradeDisplay.GetUpgradeDetails().unlockPrice + " rubies?", 
		                          "Yes", "No", DoWeaponUnlock);
	}

    void DoWeaponUnlock()
    {
        // Writes the "Unlock" plus type key that OnCenterFinishedDelayed tests, then refreshes the
        // button's lock display.
        KeychainPrefs.SetInt("Unlock" + upgradeDisplay.GetUpgradeDetails().grenadeType.ToString(), 1);
        currentWeaponButton.UpdateLock();
        //give them a free chance to buy
        if (currentWeaponButton.consumableType == InventoryManager.ComsumableType.Darts)
        {
            // Darts and Plunger weapons are granted the consumable count of the "Darts1" or
            // "Plunger1" store product.
            InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Darts, ((ConsumableItem) StoreManager.instance.GetProductAmbiguousKey("Darts1")).numberOfConsumables,
                InventoryManager.TransactionType.Earned);
        }
        else if (currentWeaponButton.consumableType == InventoryManager.ComsumableType.Plunger)
        {
            InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Plunger, ((ConsumableItem) StoreManager.instance.GetProductAmbiguousKey("Plunger1")).numberOfConsumables,
                InventoryManager.TransactionType.Earned);
        }
        // The price is charged after the grant. The final OnCenterFinished call rebuilds the
        // display, so the unlock button gives way to the buy panel.
        InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Bucks,
							-upgradeDisplay.GetUpgradeDetails().unlockPrice, InventoryManager.TransactionType.Spent);
		string weaponText = "BoughtWeaponUnlock_" + currentWeaponButton.grenadeType.ToString();
		Yerdy.PurchasedItem(weaponText, YerdyHandler.CurrencyDict(upgradeDisplay.GetUpgradeDetails().unlockPrice));
		PlayBuySound();
		OnCenterFinished(currentWeaponButton.gameObject);
    }
	
    bool CanActivate()
    {
        if (currentWeaponButton != null)
        {
            // A consumable type of None needs no stock.
            if (currentWeaponButton.consumableType == InventoryManager.ComsumableType.None)
            {
                return true;
            }
            else
            {
                return InventoryManager.instance.GetItemCount(currentWeaponButton.consumableType) > 0;
            }
        }
        
        return false;
    }

    bool CanBuyItem(ConsumableItem item)
    {
        // Items not priced in game currency always pass. Others need the balance of their currency
        // to reach the current price.
        if (!item.usesInGameCurrency)
        {
            return true;
        }

        InventoryManager.ComsumableType currency = item.currencyUsed;
	    int startAmount = InventoryManager.instance.GetItemCount(currency);
        return (startAmount >= item.GetCurrentPrice());
    }

    bool isUpgrading = false;
	/// <summary>
	/// Equip order: Rock always; otherwise the centered weapon if its mapped consumable is in
	/// stock; otherwise the last bought weapon, if there is one. The panel slides out in every
	/// case, even when nothing was equipped.
	/// </summary>
	public void SelectClicked()
	{
        if (isUpgrading) return;
		if (currentWeaponButton != null && currentWeaponButton.grenadeType == GrenadeManager.GrenadeType.Rock)
        {
			GrenadeManager.instance.SwitchWeapon(currentWeaponButton.grenadeType);
		}
		else if (currentWeaponButton != null
			&& GrenadeManager.instance.grenadeToConsumable.ContainsKey(currentWeaponButton.grenadeType)
			&& InventoryManager.instance.GetItemCount(GrenadeManager.instance.grenadeToConsumable[currentWeaponButton.grenadeType]) > 0)
		{
			GrenadeManager.instance.SwitchWeapon(currentWeaponButton.grenadeType);
		}
		else if (lastBoughtWeapon != GrenadeManager.GrenadeType.None)
		{
			GrenadeManager.instance.SwitchWeapon(lastBoughtWeapon);
        }

        PlaySlideSound();

        // Hide runs as the tween's finish callback, so the dialog is dismissed only after the
        // slide-out finishes.
        tweenPanel.callWhenFinished = "Hide";
        tweenPanel.Play(false);
		
	}
    
    public void CloseOnBack()
    {
        PlaySlideSound();

        tweenPanel.callWhenFinished = "Hide";
        tweenPanel.Play(false);
    }

    public void Hide()
    {
        // The power-up instance refreshes power-up state and buttons before dismissing.
        if (this.name.Contains("Powerup"))
        {
            GrenadeManager.instance.CheckPowerups();
            PowerupActive.ActivateAvailButtons();
        }
        Dismiss();
        // The game was paused when the dialog opened (ShowWeaponSelectDialog); it runs again when
        // the dialog closes into the running round, not under the pause menu.
        if (Menu.instance.isInGame)
        {
            GameController.ResetTimeScale();
        }
        Hud.instance.ResetFocus();
    }
}
