/*
 * Singleton in-game HUD that other systems reach through Hud.instance or its static wrappers.
 * Awake registers the instance and hides overlays and input blockers. Start subscribes to currency
 * changes and sorts the child HudPopup components by type into pools. Popups from each pool are
 * shown round-robin. The HUD also tracks the current weapon and its inventory count, and opens the
 * weapon or power-up select dialogs from the toolboxes. It also runs the buy-more button, the
 * game-over sign, tips, the swipe tutorial and the boss health bar.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Hud : MonoBehaviour {
	public HeartHealthMeter healthMeter;
	private Color healthStartColor;
	
	public UILabel scoreLabel;
	public UILabel highScoreLabel;

	public UISprite darkBgSprite;
	public Collider darkBgButton;

	public UISprite darkBgSprite2;
	public Collider darkBgButton2;

	public Collider sessionMBlocker1;
	public Collider sessionMBlocker2;

	/// <summary>
	/// Assigned in Awake. UpdateScore and UpdateHealth skip their work while it is null.
	/// </summary>
	public static Hud instance;

	public TweenWithAnchors bottomHudTween;
	public GameObject bottomHud;
	public TweenScale gameOverTween;

	/// <summary>
	/// HideLeftToolBox and HideAllToolboxes only tween the left panel away while this is true.
	/// </summary>
	[HideInInspector]
	public bool leftToolBoxUp;
	public TweenPosition leftToolBoxTween;
	[HideInInspector]
	public bool rightToolBoxUp;
	public TweenPosition rightToolBoxTween;

	public UILabel coinsLabel;

	public UILabel chooseWeaponTip;
	public WeaponPreviewButton previewButtonRight;
	public WeaponPreviewButton previewButtonLeft;
	
	public CrateItemPopup cratePopup;
	public HudPopup crateHudPopup;
	
	/// <summary>
	/// Captured in Awake before any crate popup can move. SetCrateSprite passes it as both position
	/// arguments of MoveCrateSprite.
	/// </summary>
	private Vector3 crateSpriteOrigPos;

	/// <summary>
	/// Set by SetCrateSprite from the weapon type name. When a toolbox is tapped, it scrolls to the
	/// WeaponButton whose grenadeType.ToString() equals this, then deactivates the preview button.
	/// </summary>
	[HideInInspector]
	public string leftToolboxOverride;
	[HideInInspector]
	public string rightToolboxOverride;
	
	public BuyWeaponPanel leftBuyWeaponPanel;
	public BuyWeaponPanel rightBuyWeaponPanel;
	
	public Transform leftToolbox;
	public Transform rightToolbox;
	
	public UISprite nukeFlash;
	private TweenAlpha nukeFlashTween;
	
	public Hud() {
	}

	/// <summary>
	/// KeychainPrefs key set to 1 once the out-of-TNT dialog has been shown, so that dialog appears
	/// only once.
	/// </summary>
	public static string TNT_FIRST_RUN_OUT_KEY = "tntAllOut";
	
	void Awake () {
		instance = this;
		nukeFlashTween = nukeFlash.GetComponent<TweenAlpha>();
		// Both toolboxes start at their tween's "from" position.
		leftToolBoxTween.transform.localPosition = leftToolBoxTween.from;
		rightToolBoxTween.transform.localPosition = rightToolBoxTween.from;
		coinsLabel.text = string.Empty;
		
		crateSpriteOrigPos = cratePopup.transform.localPosition;
		
		darkBgSprite.enabled = false;
		darkBgButton.enabled = false;

		darkBgSprite2.enabled = false;
		darkBgButton2.enabled = false;

		// The input-blocking colliders start disabled.
		BlockInputOnSessionM(false);
	}
	
	/// <summary>
	/// Prepares the HUD each time it appears. It resets power-ups, hides the weapon panels, the tip
	/// and the buy-more button, and hides the boss bar unless the boss is active. It also syncs the
	/// weapon icon and starts the swipe-tutorial and power-up coroutines.
	/// </summary>
	public void OnShown() {
		PowerupActive.Reset(false);
		previewButtonLeft.Deactivate();
		previewButtonRight.Deactivate();
		NGUITools.SetActive(weaponPanelLeft.gameObject, false);
		NGUITools.SetActive(weaponPanelRight.gameObject, false);
		NGUITools.SetActive(tipLabel.gameObject, false);
		NGUITools.SetActive(buyMoreButton.gameObject, false);
		if (!CoinGoblin.bossInstance.isActive) {
			NGUITools.SetActive(bossBearHealthBar.gameObject, false);
		}
		if (bottomHudTween != null) {
			bottomHudTween.DoTweenIn();
		}
		UpdateCurrentWeapon(GrenadeManager.instance.currentWeapon);
		NGUITools.SetActive(gameOverTween.gameObject, false);
		StartCoroutine(CheckForSwipeTutorial());
		StartCoroutine(ActivatePowerupsDelayed());
	}
	
	public void ResetFocus() {
		startButtonKeyFocus.ForceSelected();
	}
	
	private IEnumerator ActivatePowerupsDelayed() {
		// Power-up buttons are activated 0.1 s later.
		yield return new WaitForSeconds(0.1f);
		PowerupActive.ActivateAvailButtons();
	}
	
	public void ShowGameOverText() {
		NGUITools.SetActive(gameOverTween.gameObject, true);
		gameOverTween.Reset();
		gameOverTween.Play(true);
		// NGUI calls the method named by callWhenFinished on eventReceiver when the tween ends.
		// Renaming ShootGameOverSign breaks the chain.
		gameOverTween.eventReceiver = this.gameObject;
		gameOverTween.callWhenFinished = "ShootGameOverSign";
	}
	
	public void ShootGameOverSign() {
		SoundManager.instance.PlaySoundFromResources("Sounds/GUI/SndGUI_start", false);
		gameOverTween.GetComponent<SpinXTimes>().StartSpin();
	}

	public void HideHudBottom() {
		if (bottomHudTween != null) {
			bottomHudTween.DoTweenOut();
		}
	}
	/// <summary>
	/// Popup pools filled by myType in Start. Each pool has its own rotating index.
	/// </summary>
	private List<HudPopup> coinWorldPopups = new List<HudPopup>();
	private List<HudPopup> coinPopups = new List<HudPopup>();
	private List<HudPopup> bigCoinPopups = new List<HudPopup>();
	private List<HudPopup> xpPopups = new List<HudPopup>();
	private List<HudPopup> textPopups = new List<HudPopup>();
	private List<ComboPopup> comboPopups = new List<ComboPopup>();
	
	private int hudPopupIdx = 0;
	private int bigCoinPopupIdx = 0;
	private int xpPopupIdx = 0;
	private int textPopupIdx = 0;
	private int comboPopupIdx = 0;
	
	void Start () {
		InventoryManager.instance.AddConsumableChangeDelegate(new InventoryManager.OnConsumableChanged(UpdateCurrencyDisplay));
		UpdateCurrencyDisplay();
		foreach (HudPopup p in GetComponentsInChildren<HudPopup>()) {
			if (p.myType == HudPopup.PopupType.Coin) {
				coinPopups.Add(p);
			} else if (p.myType == HudPopup.PopupType.BigCoin) {
				bigCoinPopups.Add(p);
			} else if (p.myType == HudPopup.PopupType.XP) {
				xpPopups.Add(p);
			} else if (p.myType == HudPopup.PopupType.CoinWorld) {
				coinWorldPopups.Add(p);
			} else if (p.myType == HudPopup.PopupType.Text) {
				textPopups.Add(p);
			}
		}
		comboPopups.AddRange(GetComponentsInChildren<ComboPopup>());
		UpdateCurrentWeapon(GrenadeManager.instance.currentWeapon);
	}

	/// <summary>
	/// Plays the next coin popup with the count as text and returns the tween time from
	/// PlayTweensFixedX. With 3 popups the index goes 0, 1, 2, 0. An empty pool logs a warning and
	/// returns 0.
	/// </summary>
	public float ShowCoinCountWon(Vector3 pos, int coins) {
		if (coinPopups.Count == 0) {
			Debug.LogWarning("No coin hud popup availabl");
			return 0;
		}
		float time = coinPopups[hudPopupIdx].PlayTweensFixedX(coins.ToString());
		hudPopupIdx++;
		if (hudPopupIdx >= coinPopups.Count) {
			hudPopupIdx = 0;
		}
		return time;
	}
	
	public float ShowBigCoinCountWon(Vector3 pos, int coins) {
		if (bigCoinPopups.Count == 0) {
			Debug.LogWarning("No coin hud popup availabl");
			return 0;
		}
		float time = bigCoinPopups[bigCoinPopupIdx].PlayTweensFixedX(coins.ToString());
		bigCoinPopupIdx++;
		if (bigCoinPopupIdx >= bigCoinPopups.Count) {
			bigCoinPopupIdx = 0;
		}
		return time;
	}
	
	public float ShowXPCountWon(int xp) {
		if (xpPopups.Count == 0) {
			Debug.LogWarning("No xp hud popup availabl");
			return 0;
		}
		float time = xpPopups[xpPopupIdx].PlayTweensFixedX(xp.ToString());
		xpPopupIdx++;
		if (xpPopupIdx >= xpPopups.Count) {
			xpPopupIdx = 0;
		}
		return time;
	}
	
	/// <summary>
	/// The text and tap-me popups share textPopupIdx, so they take turns from the same pool.
	/// </summary>
	public void ShowTextPopup(Vector3 pos, string s) {
		if (textPopups.Count == 0) {
			Debug.LogWarning("No coin hud popup availabl");
			return;
		}
		textPopups[textPopupIdx].Show(pos, s, 2.5f);
		textPopupIdx++;
		if (textPopupIdx >= textPopups.Count) {
			textPopupIdx = 0;
		}
	}
	
	/// <summary>
	/// Same as ShowTextPopup, but uses ShowTapMe and a 5 s display time.
	/// </summary>
	public void ShowTapMePopup(Vector3 pos, string s) {
		if (textPopups.Count == 0) {
			Debug.LogWarning("No coin hud popup availabl");
			return;
		}
		textPopups[textPopupIdx].ShowTapMe(pos, s, 5.0f);
		textPopupIdx++;
		if (textPopupIdx >= textPopups.Count) {
			textPopupIdx = 0;
		}
	}

	public GrenadeManager.GrenadeType currWeapon;
	public UISprite currentWeaponSprite;
	public UITexture currentWeaponTexture;
	public InventoryLabel remainingLabel;
	public GrenadeUpgradeDisplay currentWeaponUpgradeDisplay;

	public PowerupActive[] powerupIndicators;

	/// <summary>
	/// The weapon whose inventory listener UpdateCurrentWeapon must remove before switching. It is
	/// not used while it equals the default grenade.
	/// </summary>
	private GrenadeManager.GrenadeType lastWeaponType = GrenadeManager.GrenadeType.Haybale;

	public UILabel tipLabel;
	public UITweener tipTween;

	public Transform buyMoreButton;
	public TweenScale buyMoreTween1;
	public TweenScale buyMoreTween2;
	public UISprite buyMoreSprite;
	public UITexture buyMoreTexture;
	private GrenadeManager.GrenadeType currentBuyMoreType;
	private bool buyMoreClicked;
	
	public GameObject rubyWidget;

	private string menuOpenSound = "Sounds/GUI/SndGUI_slide2";
	private string menuCloseSound = "Sounds/GUI/SndGUI_slide2";
	
	public Camera hudCamera;
	
	public UISprite handSprite;
	
	public GameObject weaponPanelLeft;
	public GameObject weaponPanelLeftFocusTarget;
	
	public UIPanel weaponPanelRight;
	public GameObject weaponPanelRightFocusTarget;
	
	public UIButtonKeys startButtonKeyFocus;

	/// <summary>
	/// Switches the weapon display. It removes the count listener of the previous weapon, sets the
	/// icon sprite and texture by icon name, then either registers a count listener or clears the
	/// label for the default grenade, which has no consumable entry.
	/// </summary>
	public void UpdateCurrentWeapon(GrenadeManager.GrenadeType weaponType) {
		currWeapon = weaponType;
		string spriteName = GrenadeManager.IconFor(weaponType);
		if (lastWeaponType != GrenadeManager.instance.defaultGrenade) {
			InventoryManager.instance.UnregisterInventoryListener(GrenadeManager.instance.grenadeToConsumable[lastWeaponType], remainingLabel);
		}
		if (currentWeaponSprite != null) {
			currentWeaponSprite.spriteName = spriteName;
			// MakePixelPerfect resets the scale, so the 0.9 shrink has to come after it.
			currentWeaponSprite.MakePixelPerfect();
			currentWeaponSprite.transform.localScale = new Vector3(currentWeaponSprite.transform.localScale.x * 0.9f, currentWeaponSprite.transform.localScale.y * 0.9f, 1);
		}
		if (currentWeaponTexture != null) {
			currentWeaponTexture.mainTexture = Resources.Load(spriteName) as Texture2D;
		}
		if (weaponType != GrenadeManager.instance.defaultGrenade) {
			InventoryManager.instance.RegisterInventoryListener(GrenadeManager.instance.grenadeToConsumable[weaponType], remainingLabel);
		} else {
			remainingLabel.text = string.Empty;
		}
		lastWeaponType = weaponType;
		currentWeaponUpgradeDisplay.SwitchGrenadeType(weaponType);
	}

	public void LeftBearTapped() {
		MalletManagerFix.instance.SwingMallet(true);
	}

	public void RightBearTapped() {
		MalletManagerFix.instance.SwingMallet(false);
	}
	
	public void ShowCriticalPopup(Vector3 pos) {
		// Sends OnCriticallyHit to the MissionManager hierarchy. No receiver is required.
		MissionManager.Singleton.BroadcastMessage("OnCriticallyHit", SendMessageOptions.DontRequireReceiver);
		ShowTextPopup(pos, "Critical!");
		SoundManager.instance.PlaySoundFromResources("Sounds/Game/SndGame_critical_hit", false);
	}
	
	public void ShowComboPopup(Vector3 pos, int combo) {
		if (comboPopups.Count == 0) {
			Debug.LogWarning("No combo popups available.");
			return;
		}
		comboPopups[comboPopupIdx].Show(pos, combo, 2.2f);
		comboPopupIdx++;
		// The modulo wraps the combo index back to 0 after the last popup.
		comboPopupIdx = comboPopupIdx % comboPopups.Count;
	}
	
	/// <summary>
	/// Static entry points that do nothing when no Hud exists.
	/// </summary>
	public static void UpdateScore(int newScore) {
		if (instance != null) instance._UpdateScore(newScore);
	}

	private void _UpdateScore(int newScore) {
		scoreLabel.text = newScore.ToString();
	}
	
	public static void UpdateHealth(float percentRemaining) {
		if (instance != null) instance._UpdateHealth(percentRemaining);
	}
	
	private void _UpdateHealth(float percentRemaining) {
		healthMeter.SetHealthPercent(percentRemaining);
	}

	/// <summary>
	/// Turns on colliders that soak up input. Awake turns them off.
	/// </summary>
	public void BlockInputOnSessionM(bool enabled) {
		sessionMBlocker1.enabled = enabled;
		sessionMBlocker2.enabled = enabled;
	}
	
	/// <summary>
	/// Uses the second dark background pair. The first pair is cleared when a toolbox is hidden
	/// with unpause.
	/// </summary>
	public void ShowPauseBG(bool enabled) {
		darkBgSprite2.enabled = enabled;
		darkBgButton2.enabled = enabled;
	}
	
	public void LeftToolBoxTapped() {
		LeftToolBoxTapped(GrenadeManager.instance.currentWeapon);
	}
	
	public void LeftToolBoxTapped(GrenadeManager.GrenadeType showWeapon) {	
		LeftToolBoxTapped(showWeapon, false);
	}
	
	/// <summary>
	/// Ignored during the truck's death, outside a game, or while the weapon level dialog is open.
	/// Otherwise it hides the buy-more button and the power-up dialog, then opens the weapon dialog
	/// at showWeapon.
	/// </summary>
	public void LeftToolBoxTapped(GrenadeManager.GrenadeType showWeapon, bool withTip) {
		if (!Truck.instance.playingDeath && Menu.instance.isInGame && (WeaponLevelDialog.instance == null || !WeaponLevelDialog.instance.isActive)) {
			NGUITools.SetActive(buyMoreButton.gameObject, false);

			WeaponSelectDialog.PSDInstance.Hide();
			WeaponSelectDialog.WSDInstance.ShowWeaponSelectDialog(showWeapon);
			chooseWeaponTip.enabled = false;
			if (!string.IsNullOrEmpty(leftToolboxOverride)) {
				foreach (WeaponButton wb in leftToolBoxTween.GetComponentsInChildren<WeaponButton>()) {
					if (wb.grenadeType.ToString() == leftToolboxOverride) {
						WeaponSelectDialog.WSDInstance.ScrollToType(wb.grenadeType);
					}
				}
				previewButtonLeft.Deactivate();
			}
		}
	}
	
	/// <summary>
	/// With no argument, the power-up dialog opens at RepairKit.
	/// </summary>
	public void RightToolBoxTapped() {
		RightToolBoxTapped(GrenadeManager.GrenadeType.RepairKit);
	}
	
	public void RightToolBoxTapped(GrenadeManager.GrenadeType showPowerup) {
		if (!Truck.instance.playingDeath && Menu.instance.isInGame && (WeaponLevelDialog.instance == null || !WeaponLevelDialog.instance.isActive)) {

			WeaponSelectDialog.WSDInstance.Hide();
			WeaponSelectDialog.PSDInstance.ShowWeaponSelectDialog(showPowerup);
			if (!string.IsNullOrEmpty(rightToolboxOverride)) {
				foreach (WeaponButton wb in rightToolBoxTween.GetComponentsInChildren<WeaponButton>()) {
					if (wb.grenadeType.ToString() == rightToolboxOverride) {
						WeaponSelectDialog.PSDInstance.ScrollToType(wb.grenadeType);
					}
				}
				previewButtonRight.Deactivate();
			}
		}
	}
	
	public void HideLeftToolBox(bool unpause = true) {
		if (unpause) {
			// Unpausing clears the NGUI selection, restores the time scale and removes the first
			// dark background.
			UICamera.selectedObject = null;
			GameController.ResetTimeScale();
			darkBgSprite.enabled = false;
			darkBgButton.enabled = false;
		}
		if (leftToolBoxUp) {
			// The panel is deactivated only after the reverse tween has had its full duration.
			StartCoroutine(DeactivateAfterTween(weaponPanelLeft, leftToolBoxTween));
			leftToolBoxUp = false;
			SoundManager.instance.PlaySoundFromResources(menuCloseSound);
			leftToolBoxTween.Play(false);
			leftBuyWeaponPanel.Hide(true, null);
			PowerupActive.Refresh();
		}
	}
	
	public void HideRightToolBox(bool unpause = true) {
		if (unpause) {
			UICamera.selectedObject = null;
			GameController.ResetTimeScale();
			darkBgSprite.enabled = false;
			darkBgButton.enabled = false;
		}
		// For the right toolbox, only the power-up indicators are refreshed.
		if (rightToolBoxUp) {
			PowerupActive.Refresh();
		}
	}
	
	private IEnumerator DeactivateAfterTween(GameObject panel, UITweener tween) {
		yield return new WaitForSeconds(tween.duration);
		NGUITools.SetActive(panel, false);
	}

	public void CoinsClicked() {
		// Offers replace in-app purchase unless offersOverrideIAP is No.
		if (GameParameters.offersOverrideIAP == GameParameters.OffersOverrideIAP.No) {
			IAPPanel.instance.Show();
		} else {
			BrinerexOfferwallManager.instance.ShowOffers();
		}
	}
	
	public void UpdateCurrencyDisplay() {
		// The cast from CurrencyType.Coins to ComsumableType needs the two enums to share that
		// value.
		coinsLabel.text = InventoryManager.instance.GetItemCount((InventoryManager.ComsumableType)InventoryManager.CurrencyType.Coins).ToString();
	}
	
	public void HideAllToolboxes() {
		// The time scale is reset even when no toolbox is up.
		GameController.ResetTimeScale();
		if (leftToolBoxUp) {
			HideLeftToolBox(true);
		}
		if (rightToolBoxUp) {
			HideRightToolBox(true);
		}
	}
	
	public void SetCrateSprite(GrenadeManager.GrenadeType weaponType, bool isSuperWeapon, Vector3 worldPos, int numWeaponsToAdd, InventoryManager.ComsumableType weaponConsumableToAdd, bool forceSprite = false) {
		SoundManager.instance.PlaySoundFromResources("Sounds/GUI/SndGUI_pickup", false);
		cratePopup.Reset();
		// ElecFence, RepairKit or forceSprite use the flat sprite animation. Other weapons use the
		// 3D crate object.
		if (weaponType == GrenadeManager.GrenadeType.ElecFence || weaponType == GrenadeManager.GrenadeType.RepairKit || forceSprite) {
			cratePopup.MoveCrateSprite(weaponType, numWeaponsToAdd, worldPos, crateSpriteOrigPos, crateSpriteOrigPos, isSuperWeapon, weaponConsumableToAdd);
		} else {
			cratePopup.MoveCrate3DObj(weaponType, isSuperWeapon, numWeaponsToAdd, worldPos, isSuperWeapon, weaponConsumableToAdd);
		}
		// A super weapon points the right toolbox at this type and clears the left override. Any
		// other weapon does the reverse.
		if (isSuperWeapon) {
			leftToolboxOverride = null;
			rightToolboxOverride = weaponType.ToString();
		} else {
			leftToolboxOverride = weaponType.ToString();
			rightToolboxOverride = null;
		}
	}
	
	public void NukeFlash() {
		nukeFlash.enabled = true;
		nukeFlashTween.Reset();
		nukeFlashTween.Play(true);
	}
	
	public void DisableNukeFlash() {
		nukeFlash.enabled = false;
	}

	public void Reset() {
		NGUITools.SetActive(gameOverTween.gameObject, false);
		DisableNukeFlash();
		cratePopup.Reset();
		// StopCoroutine with a string only stops a coroutine that was started under that same
		// name.
		StopCoroutine("FlashHealth");
		healthMeter.ResetHearts();
	}

	/// <summary>
	/// Must be run with StartCoroutine. It bounces the tip in, holds it for 4 s, plays it back out,
	/// then deactivates the label once the tween's duration has passed.
	/// </summary>
	public IEnumerator ShowTip(string tipText) {
		tipLabel.text = tipText;
		tipLabel.gameObject.active = true;
		tipTween.Reset();
		tipTween.method = UITweener.Method.BounceOut;
		tipTween.Play(true);
		yield return new WaitForSeconds(4.0f);
		tipTween.method = UITweener.Method.BounceIn;
		tipTween.Play(false);
		yield return new WaitForSeconds(tipTween.duration);
		tipLabel.gameObject.active = false;
		
	}

	public void ShowBuyMoreButton(GrenadeManager.GrenadeType weaponType) {
		// The first time TNT runs out, a yes/no dialog is shown and its choice is logged. The key
		// is then set so it never repeats.
		if (weaponType == GrenadeManager.GrenadeType.TNT && KeychainPrefs.GetInt(TNT_FIRST_RUN_OUT_KEY, 0) != 1) {
			Dialog.Instance.ShowYesNo("BUY MORE TNT?", "YOU'VE RUN OUT OF TNT. RELOAD?", "YES", "THROW PET ROCK", () => {
				LeftToolBoxTapped(GrenadeManager.GrenadeType.TNT);
				StatsTracking.logEvent("PetRockScreen", "Outcome", "Buy");
			}, () => {
				StatsTracking.logEvent("PetRockScreen", "Outcome", "Cancel");				
			});
			KeychainPrefs.SetInt(TNT_FIRST_RUN_OUT_KEY, 1);
		}
		// FlameBale never gets a buy-more button, though it still passes the TNT check above.
		if (weaponType == GrenadeManager.GrenadeType.FlameBale) {
			return;
		}
		string spriteName = GrenadeManager.IconFor(weaponType);
		currentBuyMoreType = weaponType;
		// A sprite is used if one is assigned. The texture is the fallback.
		if (buyMoreSprite != null) {
			buyMoreSprite.spriteName = spriteName;
			buyMoreSprite.MakePixelPerfect();
		} else if (buyMoreTexture != null) {
			buyMoreTexture.mainTexture = Resources.Load(spriteName) as Texture2D;
			buyMoreTexture.MakePixelPerfect();
		}
		NGUITools.SetActive(buyMoreButton.gameObject, true);
		buyMoreTween1.Play(true);
		// Cleared each time the button appears, so a click is tracked per showing.
		buyMoreClicked = false;
	}
	
	private void BuyMoreScaledIn() {
		buyMoreTween2.Play(true);
	}

	/// <summary>
	/// Hides the buy-more button and logs a "No" click event with StatsTracking.
	/// </summary>
	private void HideBuyMoreButton () {
		buyMoreClicked = false;
		NGUITools.SetActive(buyMoreButton.gameObject, false);
		if (!buyMoreClicked) {
			StatsTracking.logEvent("BuyMoreButton", "Clicked", "No");
		}
	}
	
	/// <summary>
	/// Opens the left toolbox at the type stored by ShowBuyMoreButton, then starts the purchase on
	/// the matching WeaponButton.
	/// </summary>
	private void BuyMoreButtonClicked() {
		buyMoreClicked = true;
		StatsTracking.logEvent("BuyMoreButton", "Clicked", "Yes");
		LeftToolBoxTapped(currentBuyMoreType);
		foreach (WeaponButton wb in leftToolBoxTween.GetComponentsInChildren<WeaponButton>()) {
			if (wb.grenadeType == currentBuyMoreType) {
				wb.OnBuyClicked();
			}
		}
	}

	public void ShowSwipeTutorial() {
		handSprite.MakePixelPerfect();
		// The hand is doubled after MakePixelPerfect sets its native size.
		handSprite.transform.localScale *= 2.0f;
		handSprite.GetComponent<TweenPosition>().Reset();
		handSprite.GetComponent<TweenPosition>().Play(true);
		handSprite.GetComponent<TweenAlpha>().Reset();
		handSprite.GetComponent<TweenAlpha>().Play(true);
	}
	
	private IEnumerator CheckForSwipeTutorial() {
		yield return new WaitForSeconds(1.5f);
		// After 1.5 s the hand swipe replays every 3 s until something has been thrown.
		while(!LaunchBombs.instance.hasThrownSomething) {
			ShowSwipeTutorial();
			yield return new WaitForSeconds(3.0f);
		}
	}
	
	public UISlider bossBearHealthBar;
	
	public void ToggleBossBearHealthBar(bool enabled) {
		NGUITools.SetActive(bossBearHealthBar.gameObject, enabled);
	}
	
	/// <summary>
	/// Maps health in (0, 1] to the bar range (0.1, 1], so a living boss always shows a sliver. For
	/// example, 0.5 becomes 0.55. Zero or less empties the bar.
	/// </summary>
	public void SetBossBearHealthBar(float val) {
		float sliderVal = 0;
		if(val > 0){
			sliderVal = val * 0.9f + 0.1f;
		}
		bossBearHealthBar.sliderValue = sliderVal;   
	}
	
	public float GetBossBearHealth() {
		// Reverses that mapping, so 0.55 gives 0.5. An empty bar gives about -0.11, not 0.
		float barVal = (bossBearHealthBar.sliderValue-0.1f)/0.9f;
		return barVal;
	}

	private WeaponButton[] leftWeaponButtons;
	private WeaponButton[] rightWeaponButtons;
}
