/*
 * Builds the whole chase-scene UI in code: a root object with its own camera, then the main
 * dialog, HUD, menu, selection and info dialogs, store panels, the 3D popup crate and the mission
 * banner. Each builder creates objects, adds components and fills their fields with the widgets it
 * just made. Later builders depend on earlier ones: BuildMenu finds the HUD's HudTop and HudBottom
 * children and puts the pause button under the Hud, and BuildDialogs and BuildStore fill Menu
 * fields and read its pause panel. Small helpers (Slide, Grow, Sprite, Sprites, Button, Clickable,
 * the Slider overloads) hold the repeated object-and-tween setup, and chaseMissions gets its level
 * labels, XP bars and banner here.
 */
using UnityEngine;
using Object = UnityEngine.Object;

namespace GameStart
{
	/// <summary>
	/// The UI of the chase scene: the menu (main menu, pause and game-over panel, missions, world
	/// select), the in-game HUD, the dialogs (main Dialog, weapon and power-up selection, weapon level,
	/// player level, options), the store panels and the crate popup. Built after the world
	/// (BuildChaseWorld), whose components get their UI references here.
	/// </summary>
	public static partial class Scenes
	{
		static void BuildChaseUI()
		{
			// The root has no parent. Every builder below hangs its objects under it, except the
			// SocialManager object and BuildPopupCrate's object, which sit at the scene root.
			GameObject root = Obj("ChaseUI");
			// Layer 5 is the platform's built-in UI layer. Only the root is set here, so children
			// get their layer from wherever Obj sets it, not from this line.
			root.layer = 5;
			GameObject camGo = Obj("HudCamera", root);
			camGo.AddComponent<UICamera>();
			// This camera is handed to BuildHud, which stores it on Hud and on every HudPopup and
			// ComboPopup it makes.
			Camera hudCamera = camGo.AddComponent<Camera>();

			// Services the menu and options talk to; made here when no other scene made them.
			if (Object.FindObjectOfType<SocialManager>() == null)
			{
				// The object has no parent, so it lives outside ChaseUI. If a SocialManager
				// already exists, this block is skipped and FBGiftingManager is not added either.
				GameObject social = Obj("SocialManager");
				social.AddComponent<SocialManager>();
				social.AddComponent<FBGiftingManager>();
			}

			// It is made before the HUD, so it is the first child under the root after the camera.
			Dialog dialog = BuildDialog("Dialog", root);
			dialog.gameObject.SetActive(true);

			// The call order matters. The Hud has to exist before BuildMenu, which looks up its
			// HudTop and HudBottom children by name and parents the pause button to it.
			Hud hud = BuildHud(root, hudCamera);
			// BuildDialogs and BuildStore below write into this Menu's dialog, gifting and IAP
			// fields, and BuildDialogs reads its pauseGameOverPanel, so the menu must exist before
			// them.
			Menu menu = BuildMenu(root, hud);
			BuildDialogs(root, menu);
			BuildStore(root, menu);
			// The popup crate takes no root and is created at the scene root.
			BuildPopupCrate();
			// This assigns the banner to the static chaseMissions object, alongside the
			// LevelLabels and XPBars arrays set in BuildMenu.
			chaseMissions.banner = BuildBanner(root);
		}

		// ---- small shapes ----

		static TweenPosition Slide(GameObject go, Vector3 from, Vector3 to, float duration = 0.3f)
		{
			// The tween lives on go itself, so a later tween of the same kind on the same object
			// is a second component, not a replacement. The default duration is 0.3 s.
			TweenPosition tween = Tween<TweenPosition>(go, duration);
			tween.from = from;
			tween.to = to;
			return tween;
		}

		static TweenScale Grow(GameObject go, float duration = 0.3f)
		{
			// The object is shown growing from nothing to full size. The HUD's buy-more button,
			// tip label and game-over sign, plus the crate popup, use it as a pop-in.
			TweenScale tween = Tween<TweenScale>(go, duration);
			tween.from = Vector3.zero;
			tween.to = Vector3.one;
			return tween;
		}

		static UISprite Sprite(string name, GameObject parent, string spriteName = null)
		{
			UISprite sprite = Make<UISprite>(name, parent);
			// With spriteName left out, null is assigned, and the owning component is expected to
			// pick the image.
			sprite.spriteName = spriteName;
			return sprite;
		}

		static UISprite[] Sprites(string name, GameObject parent, int count)
		{
			UISprite[] sprites = new UISprite[count];
			// The names are 1-based: Sprites("WeaponStar", x, 4) makes WeaponStar1 to WeaponStar4
			// at indices 0 to 3. A count of 0 returns an empty array.
			for (int i = 0; i < count; i++)
			{
				sprites[i] = Sprite(name + (i + 1), parent);
			}
			return sprites;
		}

		/// <summary>A button with a label child showing <paramref name="text"/>.</summary>
		static GameObject Button(string name, GameObject parent, GameObject target, string function, string text)
		{
			// The label is a child of the button, named after it, e.g. "PauseButtonLabel".
			GameObject go = Button(name, parent, target, function);
			Label(name + "Label", go, text);
			return go;
		}

		/// <summary>A clickable object whose own component answers OnClick.</summary>
		static T Clickable<T>(string name, GameObject parent) where T : Component
		{
			// The collider is what lets the click reach this object. The UIButton and the returned
			// component share the object, and callers reach it through the component's gameObject.
			GameObject go = Obj(name, parent);
			go.AddComponent<BoxCollider>();
			go.AddComponent<UIButton>();
			return go.AddComponent<T>();
		}

		static UISlider Slider(string name, GameObject parent, float value = 1f)
		{
			UISlider slider = Make<UISlider>(name, parent);
			// The default of 1 leaves the slider full, as for the HUD hearts and boss bar. The XP
			// bar and mission progress pass 0 so they start empty.
			slider.sliderValue = value;
			return slider;
		}

		/// <summary>A panel that slides in and out (PanelSlider with its two tweens).</summary>
		static PanelSlider Slider(GameObject go)
		{
			// Both tweens sit on the same object and move it along the x axis: in from x = -800 to
			// 0, out from 0 back to -800, 0.3 s each.
			PanelSlider slider = go.AddComponent<PanelSlider>();
			slider.slideInTween = Slide(go, new Vector3(-800f, 0f, 0f), Vector3.zero);
			slider.slideOutTween = Slide(go, Vector3.zero, new Vector3(-800f, 0f, 0f));
			return slider;
		}

		// ---- HUD ----

		static Hud BuildHud(GameObject root, Camera hudCamera)
		{
			// The PanelActiveUtil sits on the Hud's own object, next to the Hud component.
			GameObject go = Obj("Hud", root);
			go.AddComponent<PanelActiveUtil>();
			Hud hud = go.AddComponent<Hud>();
			hud.hudCamera = hudCamera;

			GameObject top = Obj("HudTop", go);
			top.AddComponent<UIPanel>();
			// Only the score starts with text ("0"). The high-score and coin labels are left for
			// Hud to fill.
			hud.scoreLabel = Label("ScoreLabel", top, "0");
			hud.highScoreLabel = Label("HighScoreLabel", top);
			hud.coinsLabel = Label("CoinsLabel", top);
			hud.rubyWidget = Obj("RubyWidget", top);
			Button("BuyCoinsButton", top, go, "CoinsClicked", "+");
			hud.healthMeter = Make<HeartHealthMeter>("HealthMeter", top);
			// The array length and the loop bound are both 4. Changing the number of hearts means
			// changing both.
			hud.healthMeter.heartContainers = new UISlider[4];
			for (int i = 0; i < 4; i++)
			{
				// Each heart is a UISlider child of the meter, named Heart1 to Heart4, and starts
				// full through the Slider default of 1.
				hud.healthMeter.heartContainers[i] = Slider("Heart" + (i + 1), hud.healthMeter.gameObject);
			}
			hud.bossBearHealthBar = Slider("BossHealthBar", top);

			GameObject bottom = Obj("HudBottom", go);
			bottom.AddComponent<UIPanel>();
			// The toolbox is a button that sends LeftToolBoxTapped to the Hud's object. Its
			// sprite, count label and upgrade stars are built as its children.
			GameObject left = Button("WeaponToolbox", bottom, go, "LeftToolBoxTapped");
			hud.leftToolbox = left.transform;
			hud.currentWeaponSprite = Sprite("CurrentWeaponSprite", left);
			hud.remainingLabel = Make<InventoryLabel>("WeaponsLeftLabel", left);
			// The InventoryLabel gets its UILabel on the same object that Make created for it.
			hud.remainingLabel.label = hud.remainingLabel.gameObject.AddComponent<UILabel>();
			hud.currentWeaponUpgradeDisplay = Make<GrenadeUpgradeDisplay>("CurrentWeaponUpgrade", left);
			// The field is named by a string, so the compiler does not check it against
			// GrenadeUpgradeDisplay. Four stars are made, WeaponStar1 to WeaponStar4.
			Set(hud.currentWeaponUpgradeDisplay, "filledStars", Sprites("WeaponStar", hud.currentWeaponUpgradeDisplay.gameObject, 4));
			GameObject right = Button("PowerupToolbox", bottom, go, "RightToolBoxTapped");
			hud.rightToolbox = right.transform;
			// The two bear tap areas are label-less buttons that send LeftBearTapped and
			// RightBearTapped to the Hud.
			Button("LeftBearTapArea", bottom, go, "LeftBearTapped");
			Button("RightBearTapArea", bottom, go, "RightBearTapped");
			hud.chooseWeaponTip = Label("ChooseWeaponTip", bottom);
			// The indicators are in this order: nuke, boss nuke, repair kit. Each button carries
			// its consumable type and a count label.
			hud.powerupIndicators = new PowerupActive[]
			{
				PowerupButton("UseNukeButton", bottom, InventoryManager.ComsumableType.Nukes),
				PowerupButton("UseUberNukeButton", bottom, InventoryManager.ComsumableType.BossNuke),
				PowerupButton("UseRepairButton", bottom, InventoryManager.ComsumableType.RepairKits),
			};
			// The preview buttons name the same Hud methods as the toolboxes, so tapping a NEW!
			// preview acts like tapping that side's toolbox.
			hud.previewButtonLeft = PreviewButton("NewWeaponButton", bottom, "LeftToolBoxTapped");
			hud.previewButtonRight = PreviewButton("NewPowerupButton", bottom, "RightToolBoxTapped");
			GameObject buyMore = Button("BuyMoreButton", bottom, go, "BuyMoreButtonClicked", "BUY MORE");
			hud.buyMoreButton = buyMore.transform;
			hud.buyMoreSprite = Sprite("BuyMoreSprite", buyMore);
			// The button grows in first, and BuyMoreScaledIn is then sent to the Hud's object.
			hud.buyMoreTween1 = Grow(buyMore);
			hud.buyMoreTween1.eventReceiver = go;
			hud.buyMoreTween1.callWhenFinished = "BuyMoreScaledIn";
			// This tween sits on a child object and scales from one to one, so nothing visibly
			// changes. It only runs for 3 s, and when it finishes HideBuyMoreButton is sent to the
			// Hud.
			hud.buyMoreTween2 = Tween<TweenScale>(Obj("BuyMorePulse", buyMore), 3f);
			hud.buyMoreTween2.from = Vector3.one;
			hud.buyMoreTween2.to = Vector3.one;
			hud.buyMoreTween2.eventReceiver = go;
			hud.buyMoreTween2.callWhenFinished = "HideBuyMoreButton";

			hud.darkBgSprite = Sprite("DarkBg", go);
			// The colliders are added to the dark-background sprites themselves, so the
			// background's own area is what takes a tap.
			hud.darkBgButton = hud.darkBgSprite.gameObject.AddComponent<BoxCollider>();
			hud.darkBgSprite2 = Sprite("DarkBgPause", go);
			hud.darkBgButton2 = hud.darkBgSprite2.gameObject.AddComponent<BoxCollider>();
			// The session blockers are bare colliders with no sprite.
			hud.sessionMBlocker1 = Make<BoxCollider>("SessionMBlocker1", go);
			hud.sessionMBlocker2 = Make<BoxCollider>("SessionMBlocker2", go);

			UISprite gameOver = Sprite("GameOverSign", go, "GameOver");
			// The sign grows in over 0.5 s. NoSpin then adds a SpinXTimes that starts switched
			// off.
			hud.gameOverTween = Grow(gameOver.gameObject, 0.5f);
			NoSpin(gameOver.gameObject);
			hud.nukeFlash = Sprite("NukeFlash", go);
			// The fade from 1 to 0 over 0.5 s is not stored on Hud, which keeps only the sprite in
			// nukeFlash.
			TweenAlpha flash = Tween<TweenAlpha>(hud.nukeFlash.gameObject, 0.5f);
			flash.from = 1f;
			flash.to = 0f;
			hud.tipLabel = Label("TipLabel", go);
			hud.tipTween = Grow(hud.tipLabel.gameObject);
			// The tip's grow tween is added before the object is switched off, so the tween
			// already exists on the inactive object.
			hud.tipLabel.gameObject.SetActive(false);
			hud.handSprite = Sprite("SwipeHand", go, "Hand");
			// The hand rises from y = -200 to y = 100, 300 units in 1 s, while the fade below
			// takes it from opaque to clear over the same second.
			Slide(hud.handSprite.gameObject, new Vector3(0f, -200f, 0f), new Vector3(0f, 100f, 0f), 1f);
			TweenAlpha handFade = Tween<TweenAlpha>(hud.handSprite.gameObject, 1f);
			handFade.from = 1f;
			handFade.to = 0f;

			hud.weaponPanelLeft = Obj("WeaponPanelLeft", go);
			hud.weaponPanelLeftFocusTarget = hud.weaponPanelLeft;
			// The right panel is a UIPanel, while the left one is a plain object. Each focus
			// target is the panel's own object.
			hud.weaponPanelRight = Make<UIPanel>("WeaponPanelRight", go);
			hud.weaponPanelRightFocusTarget = hud.weaponPanelRight.gameObject;
			hud.startButtonKeyFocus = Make<UIButtonKeys>("HudFocus", go);

			// The toolboxes of single weapon buttons, each with its buy slide-out; the buy-more
			// button reaches them.
			hud.leftBuyWeaponPanel = BuyPanel("LeftBuyPanel", bottom, "HudBuy", BuyWeaponPanel.AnchorSide.Left);
			// The hidden position comes from the side: Right gives x = 400, Left gives x = -400
			// (see BuyPanel).
			hud.rightBuyWeaponPanel = BuyPanel("RightBuyPanel", bottom, "HudPowerupBuy", BuyWeaponPanel.AnchorSide.Right);
			// The two panels point at each other, so each can reach the other side's panel.
			hud.leftBuyWeaponPanel.oppositeBuyWeaponPanel = hud.rightBuyWeaponPanel;
			hud.rightBuyWeaponPanel.oppositeBuyWeaponPanel = hud.leftBuyWeaponPanel;
			GameObject leftBox = Obj("LeftToolboxButtons", bottom);
			// The left box slides in from x = -400 to 0. Its six buttons are named after their
			// types, e.g. "HudTNTButton".
			hud.leftToolBoxTween = Slide(leftBox, new Vector3(-400f, 0f, 0f), Vector3.zero);
			foreach (GrenadeManager.GrenadeType type in new[] { GrenadeManager.GrenadeType.TNT, GrenadeManager.GrenadeType.Molotov,
				GrenadeManager.GrenadeType.Grenade, GrenadeManager.GrenadeType.Bomb, GrenadeManager.GrenadeType.Wrench, GrenadeManager.GrenadeType.Haybale })
			{
				ToolboxButton(leftBox, type, hud.leftBuyWeaponPanel);
			}
			GameObject rightBox = Obj("RightToolboxButtons", bottom);
			// The right box mirrors the left and slides in from x = +400.
			hud.rightToolBoxTween = Slide(rightBox, new Vector3(400f, 0f, 0f), Vector3.zero);
			// Each power-up button gets its own action component on the same object as its
			// WeaponButton: nuke, repair kit, oil barrel or flame bale.
			ToolboxButton(rightBox, GrenadeManager.GrenadeType.Nuke, hud.rightBuyWeaponPanel).gameObject.AddComponent<NukeWeaponButtonAction>();
			ToolboxButton(rightBox, GrenadeManager.GrenadeType.RepairKit, hud.rightBuyWeaponPanel).gameObject.AddComponent<RepairWeaponButtonAction>();
			ToolboxButton(rightBox, GrenadeManager.GrenadeType.OilBarrel, hud.rightBuyWeaponPanel).gameObject.AddComponent<OilBarrelButtonAction>();
			ToolboxButton(rightBox, GrenadeManager.GrenadeType.FlameBale, hud.rightBuyWeaponPanel).gameObject.AddComponent<FlameBaleButtonAction>();

			hud.cratePopup = BuildCratePopup(go);

			// The popup rings Hud collects in Start.
			GameObject popups = Obj("HudPopups", go);
			// Four kinds with three popups each make 12 popups, named like "CoinPopup1" to
			// "TextPopup3" from the enum's ToString.
			HudPopup.PopupType[] kinds = { HudPopup.PopupType.Coin, HudPopup.PopupType.BigCoin, HudPopup.PopupType.XP, HudPopup.PopupType.Text };
			foreach (HudPopup.PopupType kind in kinds)
			{
				for (int i = 0; i < 3; i++)
				{
					HudPopup popup = Make<HudPopup>(kind + "Popup" + (i + 1), popups);
					popup.myType = kind;
					popup.mUICam = hudCamera;
					popup.label = Label(kind + "PopupLabel" + (i + 1), popup.gameObject);
					// Each popup rises 60 units over 1 s while its label fades to 0. Only the
					// label tween's end value is set here.
					Slide(popup.gameObject, Vector3.zero, new Vector3(0f, 60f, 0f), 1f);
					Tween<TweenAlpha>(popup.label.gameObject, 1f).to = 0f;
				}
			}
			for (int i = 0; i < 2; i++)
			{
				ComboPopup combo = Make<ComboPopup>("ComboPopup" + (i + 1), popups);
				combo.mUICam = hudCamera;
				combo.myTexture = Make<UITexture>("ComboTexture" + (i + 1), combo.gameObject);
				// Both ends of this position tween are zero, so as built it moves nothing. The
				// grow and rotation tweens run 0.3 s.
				Slide(combo.gameObject, Vector3.zero, Vector3.zero, 1f);
				Grow(combo.gameObject, 0.3f);
				Tween<TweenRotation>(combo.gameObject, 0.3f);
			}
			return hud;
		}

		static void NoSpin(GameObject go)
		{
			// The spin starts off (doSpin false). The settings describe one full 360 degree turn
			// about the z axis, at one unit per second.
			SpinXTimes spin = go.AddComponent<SpinXTimes>();
			spin.doSpin = false;
			spin.rotationsPerSecond = new Vector3(0f, 0f, 1f);
			spin.totalDegreesToSpin = 360f;
		}

		/// <summary>A power-up button; active at load so it registers in Awake.</summary>
		static PowerupActive PowerupButton(string name, GameObject parent, InventoryManager.ComsumableType type)
		{
			// The count label is a child named like "UseNukeButtonCount".
			PowerupActive button = Clickable<PowerupActive>(name, parent);
			button.powerupType = type;
			button.countLabel = Label(name + "Count", button.gameObject);
			return button;
		}

		static WeaponPreviewButton PreviewButton(string name, GameObject parent, string hudFunction)
		{
			WeaponPreviewButton button = Clickable<WeaponPreviewButton>(name, parent);
			// This holds a Hud method name as a string, so renaming LeftToolBoxTapped or
			// RightToolBoxTapped in Hud breaks this link without a compile error.
			button.hudFunctionToCall = hudFunction;
			button.tapMeLabel = Label(name + "Label", button.gameObject, "NEW!");
			button.weaponSprite = Sprite(name + "Icon", button.gameObject);
			return button;
		}

		static WeaponButton ToolboxButton(GameObject parent, GrenadeManager.GrenadeType type, BuyWeaponPanel buyPanel)
		{
			// Names come from the enum, so GrenadeType.Nuke gives "HudNukeButton" and
			// "HudNukeCount".
			WeaponButton button = Clickable<WeaponButton>("Hud" + type + "Button", parent);
			button.grenadeType = type;
			// ConsumableOf maps, for example, Wrench to Wrenches and Nuke to Nukes.
			button.consumableType = ConsumableOf(type);
			button.numLeftLabel = Label("Hud" + type + "Count", button.gameObject);
			button.buySlideOut = buyPanel;
			return button;
		}

		static InventoryManager.ComsumableType ConsumableOf(GrenadeManager.GrenadeType type)
		{
			// Rock maps to None, so it has no inventory count. Any type not listed also falls
			// through to None.
			switch (type)
			{
				case GrenadeManager.GrenadeType.Rock: return InventoryManager.ComsumableType.None;
				case GrenadeManager.GrenadeType.TNT: return InventoryManager.ComsumableType.TNTs;
				case GrenadeManager.GrenadeType.Molotov: return InventoryManager.ComsumableType.Molotovs;
				case GrenadeManager.GrenadeType.Grenade: return InventoryManager.ComsumableType.Grenades;
				case GrenadeManager.GrenadeType.Bomb: return InventoryManager.ComsumableType.Bombs;
				case GrenadeManager.GrenadeType.Wrench: return InventoryManager.ComsumableType.Wrenches;
				case GrenadeManager.GrenadeType.Haybale: return InventoryManager.ComsumableType.Haybale;
				case GrenadeManager.GrenadeType.Nuke: return InventoryManager.ComsumableType.Nukes;
				case GrenadeManager.GrenadeType.BossNuke: return InventoryManager.ComsumableType.BossNuke;
				case GrenadeManager.GrenadeType.RepairKit: return InventoryManager.ComsumableType.RepairKits;
				case GrenadeManager.GrenadeType.ElecFence: return InventoryManager.ComsumableType.ElecFence;
				case GrenadeManager.GrenadeType.Mallet: return InventoryManager.ComsumableType.Mallets;
				case GrenadeManager.GrenadeType.OilBarrel: return InventoryManager.ComsumableType.OilBarrel;
				case GrenadeManager.GrenadeType.FlameBale: return InventoryManager.ComsumableType.FlameBale;
				case GrenadeManager.GrenadeType.Darts: return InventoryManager.ComsumableType.Darts;
				case GrenadeManager.GrenadeType.Plunger: return InventoryManager.ComsumableType.Plunger;
				case GrenadeManager.GrenadeType.NinjaStar: return InventoryManager.ComsumableType.NinjaStar;
				default: return InventoryManager.ComsumableType.None;
			}
		}

		/// <summary>The HUD's buy slide-out: three bundle buttons and a close button; built hidden.</summary>
		static BuyWeaponPanel BuyPanel(string name, GameObject parent, string prefix, BuyWeaponPanel.AnchorSide side)
		{
			GameObject go = Obj(name, parent);
			BuyWeaponPanel panel = go.AddComponent<BuyWeaponPanel>();
			panel.anchorSide = side;
			// The panel hides off-screen on its own side, x = -400 for Left and +400 for Right,
			// and shows at the origin.
			panel.hiddenLocalPosition = new Vector3(side == BuyWeaponPanel.AnchorSide.Left ? -400f : 400f, 0f, 0f);
			panel.shownLocalPosition = Vector3.zero;
			// The position tween takes the default 0.3 s. Its ends are left unset here.
			Tween<TweenPosition>(go);
			UILabel[] qty = new UILabel[3];
			UILabel[] cost = new UILabel[3];
			for (int i = 0; i < 3; i++)
			{
				// The slots are named like "HudBuySlot1" and send BuySlot1, BuySlot2 or BuySlot3
				// to the panel's own object.
				GameObject slot = Button(prefix + "Slot" + (i + 1), go, go, "BuySlot" + (i + 1));
				qty[i] = Label(prefix + "Qty" + (i + 1), slot);
				cost[i] = Label(prefix + "Cost" + (i + 1), slot);
			}
			// Arrays index from 0, and the panel fields count from 1.
			panel.buyQtyLabel1 = qty[0]; panel.buyQtyLabel2 = qty[1]; panel.buyQtyLabel3 = qty[2];
			panel.buyCostLabel1 = cost[0]; panel.buyCostLabel2 = cost[1]; panel.buyCostLabel3 = cost[2];
			// The close button sends CloseClicked to the panel's object.
			Button(prefix + "Close", go, go, "CloseClicked", "X");
			go.SetActive(false);
			return panel;
		}

		static CrateItemPopup BuildCratePopup(GameObject parent)
		{
			CrateItemPopup popup = Clickable<CrateItemPopup>("CrateItemPopup", parent);
			GameObject go = popup.gameObject;
			popup.spriteVisuals = Obj("CrateVisuals", go);
			popup.crateSprite = Make<UITexture>("CrateSprite", popup.spriteVisuals);
			popup.numLabel = Label("CrateCount", popup.spriteVisuals);
			// Only the visuals child grows (0.5 s). The move tweens sit on the popup's root
			// object.
			popup.scaleTween = Grow(popup.spriteVisuals, 0.5f);
			// The move-in and move-out tweens both start with ends at zero.
			popup.moveInTween = Slide(go, Vector3.zero, Vector3.zero, 0.5f);
			popup.moveOutTween = Slide(go, Vector3.zero, Vector3.zero, 0.5f);
			// The popup's timeToShowWeapon is set to 1.
			popup.timeToShowWeapon = 1f;
			go.AddComponent<AudioSource>();
			return popup;
		}

		/// <summary>The 3D crate that bursts when a crate's item is shown (flies at the truck).</summary>
		static void BuildPopupCrate()
		{
			// The crate is not parented to the UI root. It sits at the scene root.
			GameObject go = Obj("PopupCrate");
			PopupCrate crate = go.AddComponent<PopupCrate>();
			// The intact model and the debris are separate children, so one can be shown in place
			// of the other.
			crate.nonExplodeRenderer = Make<MeshRenderer>("CrateModel", go);
			crate.exploder = Make<ModelExploder>("CrateDebris", go);
			Tween<TweenPosition>(go, 0.8f);
			Tween<TweenScale>(go, 0.8f);
			SpinXTimes spin = go.AddComponent<SpinXTimes>();
			spin.doSpin = false;
			// The spin starts off. With a limit of 1e9 degrees, about 2.78 million turns, it keeps
			// going once switched on.
			spin.totalDegreesToSpin = 1e9f;
			go.AddComponent<AudioSource>();
		}

		// ---- Menu: main menu, pause / game-over panel, missions, world select ----

		static Menu BuildMenu(GameObject root, Hud hud)
		{
			GameObject go = Obj("Menu", root);
			go.AddComponent<AudioSource>();
			Menu menu = go.AddComponent<Menu>();
			// These lookups use the names given in BuildHud. If either child is renamed, Find
			// returns null and the .gameObject access throws.
			menu.hideWhenMenuUp = new[] { hud.transform.Find("HudTop").gameObject, hud.transform.Find("HudBottom").gameObject };
			// The pause button sits under the Hud's object but sends PauseClicked to the Menu, and
			// it starts hidden.
			menu.pauseButton = Button("PauseButton", hud.gameObject, go, "PauseClicked", "II").GetComponent<UIButton>();
			menu.pauseButton.gameObject.SetActive(false);
			menu.fpsPanel = Make<UIPanel>("FpsPanel", go);
			menu.fpsPanel.gameObject.SetActive(false);
			// Each header label slides down from y = 100 to its place over 0.3 s.
			menu.headerPanel = Slide(Label("CoinsHeader", go).gameObject, new Vector3(0f, 100f, 0f), Vector3.zero);
			menu.headerPanel2 = Slide(Label("RubiesHeader", go).gameObject, new Vector3(0f, 100f, 0f), Vector3.zero);
			menu.headerPanel3 = Slide(Label("LevelHeader", go).gameObject, new Vector3(0f, 100f, 0f), Vector3.zero);

			// Main menu
			GameObject main = Obj("MainMenuRoot", go);
			main.AddComponent<UIPanel>();
			main.AddComponent<PanelActiveUtil>();
			menu.mainMenuRoot = main;
			// The main menu comes up from y = -800. The pause panel below comes down from y =
			// +800.
			menu.mainMenuPanel = Slide(main, new Vector3(0f, -800f, 0f), Vector3.zero);
			menu.title = Label("Title", main, "MAIN MENU");
			GameObject play = Button("PlayButton", main, go, "PlayClicked", "PLAY");
			menu.startButton = play.GetComponent<UIButton>();
			// NoSpin must run before the next line, because that line fetches the SpinXTimes it
			// adds. Without it startButtonSpin would be null.
			NoSpin(play);
			menu.startButtonSpin = play.GetComponent<SpinXTimes>();
			menu.startButtonTween = Slide(play, new Vector3(0f, -300f, 0f), Vector3.zero);
			GameObject side = Obj("MainMenuSidePanel", main);
			// The side panel slides in from the left through its PanelSlider. The MORE button on
			// the main panel sends ToggleSlide to that side object.
			PanelSlider sideSlider = Slider(side);
			Button("MoreButton", main, side, "ToggleSlide", "MORE");
			Button("OptionsButton", side, go, "OptionsClicked", "OPTIONS");
			// The leaderboards button answers its own clicks, as a Clickable does, and has no
			// label.
			Clickable<LeaderboardsButton>("LeaderboardsButton", side);

			// Pause / game-over panel
			GameObject pause = Obj("PauseMenuRoot", go);
			pause.AddComponent<UIPanel>();
			pause.AddComponent<PanelActiveUtil>();
			menu.pauseMenuRoot = pause;
			GameObject panel = Obj("PausePanel", pause);
			menu.pauseGameOverPanel = Slide(panel, new Vector3(0f, 800f, 0f), Vector3.zero);
			// The shake is on the panel object itself.
			menu.pauseGameOverShake = panel.AddComponent<CameraShake>();
			menu.pauseTitle = Label("PauseTitle", panel, "PAUSED");
			menu.scoreLabel = Label("MenuScoreLabel", panel, "0");
			// The resume button is both the small play button and the button that gets focus on
			// pause, and it sends DoPlay to the Menu.
			GameObject resume = Button("ResumeButton", panel, go, "DoPlay", "RESUME");
			menu.smallPlayButton = resume;
			menu.setFocusOnPause = resume;
			menu.restartButton = Button("RestartButton", panel, go, "RestartClicked", "RESTART").GetComponent<UIButton>();
			menu.quitButton = Button("QuitButton", panel, go, "QuitClicked", "QUIT").GetComponent<UIButton>();
			Button("PauseOptionsButton", panel, go, "OptionsClicked", "OPTIONS");
			menu.trophiesButton = Clickable<LeaderboardsButton>("TrophiesButton", panel).gameObject;
			menu.fbShareButton = Button("ShareButton", panel, go, "ShareClicked", "SHARE");
			menu.unlockNextButton = Button("UnlockNextButton", panel, go, "UnlockNow", "UNLOCK NOW");
			// The unlock price label is a child of the unlock button.
			menu.unlockNowLabel = Label("UnlockNowPrice", menu.unlockNextButton);
			menu.infoButton = Obj("NextBearInfo", panel);
			// The best-score and new-high-score widgets are grouped here so the game-over-only
			// parts can be switched together.
			menu.gameOverSpecificStuff = Obj("GameOverStuff", panel);
			menu.gameOverScoreLabel = Label("BestScoreLabel", menu.gameOverSpecificStuff);
			menu.gameOverNewHScore = Grow(Label("NewHighScoreLabel", menu.gameOverSpecificStuff, "NEW HIGH SCORE!").gameObject);
			GameObject topBar = Obj("PauseTop", panel);
			// The top bar moves up from 0 to 300 and the bottom bar down from 0 to -300, both over
			// 0.4 s, pulling the panel apart.
			menu.tweenTop = Slide(topBar, Vector3.zero, new Vector3(0f, 300f, 0f), 0.4f);
			menu.levelUpShake = topBar.AddComponent<CameraShake>();
			menu.tweenBottom = Slide(Obj("PauseBottom", panel), Vector3.zero, new Vector3(0f, -300f, 0f), 0.4f);

			// Next bear unlock (Menu.UnlockNow)
			NextUnlockManager unlock = Make<NextUnlockManager>("NextUnlockManager", go);
			// The unlock labels are children of NextBearInfo, the object kept as menu.infoButton.
			unlock.nextBearLevelLabel = Label("NextBearLevel", menu.infoButton);
			unlock.nextBearNameLabel = Label("NextBearName", menu.infoButton);
			unlock.allUnlockedDisplay = Obj("AllBearsUnlocked", menu.infoButton);
			menu.nextUnlock = unlock;

			// Missions and the player's level
			chaseMissions.LevelLabels = new[] { Label("LevelLabel", panel, "Level 1") };
			chaseMissions.XPBars = new[] { Slider("XPBar", panel, 0f) };
			// The toggle has no text from Button. Its text comes from the separate label, "SHOW
			// MISSIONS".
			GameObject toggle = Button("ToggleMissionsButton", panel, go, "ShowMissions");
			menu.toggleMissionsButton = toggle;
			menu.toggleMissionsLabel = Label("ToggleMissionsLabel", toggle, "SHOW MISSIONS");
			menu.missionsBgBlocker = Obj("MissionsBlocker", panel);
			// The close and continue buttons both send HideMissions, and continue also gets focus
			// on the game-over missions view.
			menu.missionsCloseButton = Button("CloseMissionsButton", panel, go, "HideMissions", "X");
			menu.missionsContinueButton = Button("ContinueButton", panel, go, "HideMissions", "CONTINUE");
			menu.setFocusOnGameOverMissions = menu.missionsContinueButton;
			GameObject missions = Obj("Missions", panel);
			menu.actualMissionDisplays = missions;
			// The tween shrinks the missions from full size to nothing in 0.4 s, the reverse of
			// Grow.
			menu.tweenMissions = Tween<TweenScale>(missions, 0.4f);
			menu.tweenMissions.from = Vector3.one;
			menu.tweenMissions.to = Vector3.zero;
			// The rows are indexed 0, 1 and 2, which MissionRow turns into names Mission1 to
			// Mission3.
			menu.mission1 = MissionRow(missions, 0);
			menu.mission2 = MissionRow(missions, 1);
			menu.mission3 = MissionRow(missions, 2);

			GameObject worlds = BuildWorldSelect(panel);
			menu.playButtonDisplay = worlds;
			menu.bigPlayButton = Button("BigPlayButton", worlds, go, "DoPlay", "PLAY").GetComponent<UIButton>();
			menu.setFocusOnGameOverNoMissions = worlds;
			// The world select's PanelSlider comes from BuildWorldSelect's Slider(go), whose
			// return value is discarded there. GetComponent fetches it back.
			menu.panelSliders = new[] { sideSlider, worlds.GetComponent<PanelSlider>() };
			return menu;
		}

		static MainMenuMission MissionRow(GameObject parent, int index)
		{
			// Index 0 gives "Mission1", so every widget in the row is named like
			// "Mission1Description".
			string name = "Mission" + (index + 1);
			GameObject go = Obj(name, parent);
			go.AddComponent<AudioSource>();
			MainMenuMission row = go.AddComponent<MainMenuMission>();
			row.MissionIndex = index;
			row.TweenTime = 0.4f;
			row.Description = Label(name + "Description", go);
			row.Stars = Sprites(name + "Star", go, 3);
			row.Progress = Slider(name + "Progress", go, 0f);
			row.ProgressText = Label(name + "ProgressText", go);
			// The skip button sends BuyClicked to the row's own object. Its price label is a child
			// of the button.
			row.buyButton = Button("SkipMission" + (index + 1), go, go, "BuyClicked");
			row.priceText = Label(name + "Price", row.buyButton);
			row.Checkmark = Sprite(name + "Check", go, "Checkmark");
			// The checkmark starts at three times its size and shrinks over 0.5 s.
			Tween<TweenScale>(row.Checkmark.gameObject, 0.5f).from = Vector3.one * 3f;
			row.weaponMissionBG = Obj(name + "WeaponBG", go).transform;
			row.weaponMissionIcon = Sprite(name + "WeaponIcon", go);
			return row;
		}

		static GameObject BuildWorldSelect(GameObject parent)
		{
			GameObject go = Obj("WorldSelect", parent);
			WorldSelectPanel worlds = go.AddComponent<WorldSelectPanel>();
			// The return value is dropped. BuildMenu fetches this PanelSlider with GetComponent.
			Slider(go);
			UISprite fade = Sprite("FadeToBlack", go);
			// The collider is on the fade sprite itself.
			fade.gameObject.AddComponent<BoxCollider>();
			worlds.fadeToBlack = Tween<TweenColor>(fade.gameObject, 0.5f);
			// The fade goes from transparent black to opaque black over 0.5 s.
			worlds.fadeToBlack.from = new Color(0f, 0f, 0f, 0f);
			worlds.fadeToBlack.to = Color.black;
			worlds.loadingText = Label("TravelLabel", go);
			// Both world buttons send their Select message to the WorldSelectPanel's object,
			// SelectDefault for the forest and SelectEgypt for Egypt.
			GameObject forest = Button("DefaultWorldButton", go, go, "SelectDefault", "FOREST");
			worlds.buttonDefault = Make<UITexture>("DefaultWorldImage", forest);
			worlds.defaultSelectedSprite = Sprite("DefaultWorldSelected", forest);
			worlds.playSprite1 = Sprite("DefaultWorldPlay", forest);
			GameObject egypt = Button("EgyptWorldButton", go, go, "SelectEgypt", "EGYPT");
			worlds.buttonEgypt = Make<UITexture>("EgyptWorldImage", egypt);
			worlds.egyptSelectedSprite = Sprite("EgyptWorldSelected", egypt);
			worlds.playSprite2 = Sprite("EgyptWorldPlay", egypt);
			// Only the Egypt button gets the lock, lock gem and price widgets.
			worlds.unlockSprite = Sprite("EgyptLock", egypt);
			worlds.unlockSprite2 = Sprite("EgyptLockGem", egypt);
			worlds.unlockPrice = Label("EgyptPrice", egypt);
			return go;
		}

		// ---- dialogs ----

		/// <summary>A dialog of a subclass, active at load so its Awake registers it; its buttons renamed.</summary>
		static T SubDialog<T>(string name, GameObject parent, string okName, string noName) where T : Dialog
		{
			T dialog = BuildDialog<T>(name, parent);
			// The renames take effect on okButton and noButton as BuildDialog returns them, before
			// the object is activated.
			dialog.okButton.name = okName;
			dialog.noButton.name = noName;
			dialog.gameObject.SetActive(true);
			return dialog;
		}

		static void BuildDialogs(GameObject root, Menu menu)
		{
			// The weapon list has 11 types and the power-up list 6. FlameBale appears in both, so
			// both dialogs get a FlameBale entry.
			WeaponSelectDialog weapons = SelectDialog("WeaponSelectDialog", root, "Weapon", new[] {
				GrenadeManager.GrenadeType.Rock, GrenadeManager.GrenadeType.TNT, GrenadeManager.GrenadeType.Molotov,
				GrenadeManager.GrenadeType.Grenade, GrenadeManager.GrenadeType.Bomb, GrenadeManager.GrenadeType.Wrench,
				GrenadeManager.GrenadeType.Haybale, GrenadeManager.GrenadeType.Darts, GrenadeManager.GrenadeType.Plunger,
				GrenadeManager.GrenadeType.NinjaStar, GrenadeManager.GrenadeType.FlameBale });
			WeaponSelectDialog powerups = SelectDialog("PowerupSelectDialog", root, "Powerup", new[] {
				GrenadeManager.GrenadeType.RepairKit, GrenadeManager.GrenadeType.Nuke, GrenadeManager.GrenadeType.BossNuke,
				GrenadeManager.GrenadeType.ElecFence, GrenadeManager.GrenadeType.Mallet, GrenadeManager.GrenadeType.FlameBale });

			// The dialog's OK and No buttons get the names WeaponInfoOkButton and
			// WeaponInfoNoButton.
			WeaponLevelDialog level = SubDialog<WeaponLevelDialog>("WeaponLevelDialog", root, "WeaponInfoOkButton", "WeaponInfoNoButton");
			GameObject lgo = level.gameObject;
			lgo.AddComponent<AudioSource>();
			level.subTitle = Label("WeaponInfoSubtitle", lgo);
			level.tryMeLabel = Label("WeaponInfoTryMe", lgo);
			level.weaponIcon = Sprite("WeaponInfoIcon", lgo);
			GameObject[] groups = new GameObject[4];
			UILabel[] descs = new UILabel[4];
			UISprite[][] stars = new UISprite[4][];
			UISprite[] bars = new UISprite[8];
			for (int i = 0; i < 4; i++)
			{
				groups[i] = Obj("WeaponLevel" + (i + 1), lgo);
				descs[i] = Label("WeaponLevel" + (i + 1) + "Desc", groups[i]);
				// Group i gets i + 1 stars, so level 1 has one star and level 4 has four.
				stars[i] = Sprites("WeaponLevel" + (i + 1) + "Star", groups[i], i + 1);
				bars[i] = Sprite("WeaponLevel" + (i + 1) + "Bar", groups[i]);
				// The bar array packs first bars at 0 to 3 and second bars at 4 to 7. For example,
				// i = 2 gives bars[2] "WeaponLevel3Bar" and bars[6] "WeaponLevel3Bar2".
				bars[i + 4] = Sprite("WeaponLevel" + (i + 1) + "Bar2", groups[i]);
			}
			level.lvl1Group = groups[0]; level.lvl2Group = groups[1]; level.lvl3Group = groups[2]; level.lvl4Group = groups[3];
			level.level1Desc = descs[0]; level.level2Desc = descs[1]; level.level3Desc = descs[2]; level.level4Desc = descs[3];
			level.lvl1StarFilled = stars[0]; level.lvl2StarsFilled = stars[1]; level.lvl3StarsFilled = stars[2]; level.lvl4StarsFilled = stars[3];
			level.lvl1Bar = bars[0]; level.lvl2Bar = bars[1]; level.lvl3Bar = bars[2]; level.lvl4Bar = bars[3];
			level.lvl1Bar2 = bars[4]; level.lvl2Bar2 = bars[5]; level.lvl3Bar2 = bars[6]; level.lvl4Bar2 = bars[7];
			level.fbButton = Button("WeaponInfoShareButton", lgo, lgo, "ShareClicked", "SHARE");
			// This button sends RequestClicked to the Menu, not to the dialog, unlike the share
			// button above.
			level.fbRubyButton = Button("WeaponInfoRubyShareButton", lgo, menu.gameObject, "RequestClicked", "ASK FRIENDS");
			GameObject rays = Obj("WeaponInfoRays", lgo);
			level.raysSpin1 = rays.AddComponent<SpinXTimes>();
			level.raysSpin1.doSpin = false;
			level.raysSpin1.totalDegreesToSpin = 1e9f;
			// Both fields refer to the same SpinXTimes on the rays object.
			level.raysSpin2 = level.raysSpin1;
			menu.weaponLevelDialog = level;
			// The weapon info buttons of the selection dialogs.
			Button("WeaponInfoButton", weapons.tweenPanel.gameObject, weapons.gameObject, "ShowWeaponInfo", "INFO");

			// The level-up dialog's buttons become LevelUpOkButton and LevelUpNoButton.
			PlayerLevelDialog player = SubDialog<PlayerLevelDialog>("PlayerLevelDialog", root, "LevelUpOkButton", "LevelUpNoButton");
			player.gameObject.AddComponent<AudioSource>();
			player.levelLabel = Label("LevelUpLevel", player.gameObject);
			player.rewardLabel = Label("LevelUpReward", player.gameObject);
			player.newBearGroup = Obj("LevelUpNewBear", player.gameObject);
			player.newBearLabel = Label("LevelUpNewBearName", player.newBearGroup);
			menu.playerlevelDialog = player;

			OptionsPanel options = SubDialog<OptionsPanel>("OptionsPanel", root, "OptionsCloseButton", "OptionsNoButton");
			GameObject buttons = Obj("OptionsButtons", options.gameObject);
			// The toggle row slides up from y = -400 over 0.3 s.
			options.bringInButtonsTween = Slide(buttons, new Vector3(0f, -400f, 0f), Vector3.zero);
			Toggle("MusicToggle", buttons, ToggleMusic.ToggleType.Music, "MUSIC");
			Toggle("SoundToggle", buttons, ToggleMusic.ToggleType.Sounds, "SOUND");
			Toggle("VibrateToggle", buttons, ToggleMusic.ToggleType.Vibrate, "VIBRATE");
			Toggle("InvertToggle", buttons, ToggleMusic.ToggleType.Invert, "INVERT");
			// The logout button sends Logout to the options panel's own object.
			options.fbLogoutButton = Button("LogoutButton", options.gameObject, options.gameObject, "Logout", "LOG OUT");
			menu.optionsPanel = options;

			// The ruby gifting panel; shown only through Facebook, so built hidden.
			GameObject gifting = Obj("FBGiftingPanel", root);
			FBGiftingPanel giftingPanel = gifting.AddComponent<FBGiftingPanel>();
			GameObject list = Obj("GiftList", gifting);
			list.AddComponent<UIPanel>();
			// The draggable panel goes on the clipped list object, the same object that holds the
			// UIPanel.
			giftingPanel.draggablePanel = list.AddComponent<UIDraggablePanel>();
			giftingPanel.refreshButton = Button("GiftRefreshButton", gifting, gifting, "RefreshClicked", "REFRESH").AddComponent<UIButtonKeys>();
			giftingPanel.logoutButton = Button("GiftLogoutButton", gifting, gifting, "Logout", "LOG OUT").AddComponent<UIButtonKeys>();
			// Prefab builds a template object through the lambda, and GetComponent returns the
			// widget component the lambda added.
			giftingPanel.headerWidgetPrefab = Prefab("GiftHeader", p => p.AddComponent<FBHeaderWidget>().headerLabel = Label("GiftHeaderLabel", p)).GetComponent<FBHeaderWidget>();
			giftingPanel.requestWidgetPrefab = Prefab("GiftRow", p =>
			{
				p.AddComponent<BoxCollider>();
				p.AddComponent<UIDragPanelContents>();
				FBRequestWidget row = p.AddComponent<FBRequestWidget>();
				row.button = Make<UIButton>("GiftRowButton", p);
				row.buttonLabel = Label("GiftRowButtonLabel", row.button.gameObject);
				row.friendsName = Label("GiftRowFriend", p);
				row.descLabel = Label("GiftRowText", p);
				row.widgetBackground = Sprite("GiftRowBackground", p);
				row.portrait = Make<UITextureHelper>("GiftRowPortrait", p);
				row.portrait.uiTexture = row.portrait.gameObject.AddComponent<UITexture>();
			}).GetComponent<FBRequestWidget>();
			giftingPanel.respondWidgetPrefab = Prefab("GiftAll", p =>
			{
				p.AddComponent<UIDragPanelContents>();
				FBRespondWidget all = p.AddComponent<FBRespondWidget>();
				all.button = Clickable<UIButton>("GiftAllButton", p);
				all.buttonLabel = Label("GiftAllButtonLabel", all.button.gameObject);
			}).GetComponent<FBRespondWidget>();
			// Both Menu fields point to the same panel.
			gifting.SetActive(false);
			menu.giftingPanel = giftingPanel;
			menu.fbGiftingPanel = giftingPanel;

			// The pause / game-over panel's Facebook button: connect, ask friends, or open the gifts.
			GameObject panel = menu.pauseGameOverPanel.gameObject;
			// The connect and gifts buttons are children of the connect-button component's object
			// and send it ConnectClicked and GiftingClicked.
			FBRequestConnectButton facebook = Make<FBRequestConnectButton>("FacebookButton", panel);
			GameObject connect = Button("FacebookConnectButton", facebook.gameObject, facebook.gameObject, "ConnectClicked");
			GameObject gifts = Button("GiftsButton", facebook.gameObject, facebook.gameObject, "GiftingClicked", "GIFTS");
			facebook.connectLabel = Label("FacebookConnectLabel", connect);
			facebook.badgeCount = Label("GiftsCount", gifts);
			// The colliders come from the two buttons, so the component can turn either button's
			// clicks on or off.
			facebook.connectCollider = connect.GetComponent<Collider>();
			facebook.messagesCollider = gifts.GetComponent<Collider>();
			facebook.connectSprites = new UIWidget[] { Sprite("FacebookConnectIcon", connect) };
			facebook.messagesSprites = new UIWidget[] { Sprite("GiftsIcon", gifts) };
		}

		/// <summary>An option's toggle: its slash shows while the option is off.</summary>
		static void Toggle(string name, GameObject parent, ToggleMusic.ToggleType type, string text)
		{
			ToggleMusic toggle = Clickable<ToggleMusic>(name, parent);
			// The type says which setting the toggle controls: music, sounds, vibrate or invert.
			toggle.myType = type;
			Label(name + "Label", toggle.gameObject, text);
			toggle.slash = Sprite(name + "Slash", toggle.gameObject, "Slash");
		}

		/// <summary>
		/// The weapon or power-up selection: a scrolling row of WeaponButtonNew entries, the chosen
		/// weapon's name, description, upgrade display, buy slots and unlock button; its OK button
		/// is the SELECT button.
		/// </summary>
		static WeaponSelectDialog SelectDialog(string name, GameObject parent, string prefix, GrenadeManager.GrenadeType[] types)
		{
			WeaponSelectDialog dialog = BuildDialog<WeaponSelectDialog>(name, parent);
			GameObject go = dialog.gameObject;
			go.AddComponent<AudioSource>();
			go.AddComponent<PanelActiveUtil>();
			GameObject slidePanel = Obj(prefix + "SlidePanel", go);
			// The panel rises from y = -1000. Its finish events go to the dialog's object.
			dialog.tweenPanel = Slide(slidePanel, new Vector3(0f, -1000f, 0f), Vector3.zero);
			dialog.tweenPanel.eventReceiver = go;
			dialog.anchor = slidePanel.transform;

			// The dialog's OK button is reused as the SELECT button. This relies on BuildDialog
			// giving it a UIButtonMessage, because otherwise GetComponent returns null and the
			// next line throws.
			GameObject select = dialog.okButton;
			select.name = "Select" + prefix + "Button";
			select.GetComponent<UIButtonMessage>().functionName = "SelectClicked";
			select.AddComponent<UIButtonKeys>();
			dialog.selectButton = select.GetComponent<UIButton>();
			dialog.noButton.name = prefix + "NoButton";
			// The close button sends CloseOnBack, the same message a back action would send.
			Button(prefix + "CloseButton", slidePanel, go, "CloseOnBack", "X");

			dialog.currentWeaponLabel = Label(prefix + "Name", slidePanel);
			dialog.currentWeaponDescLabel = Label(prefix + "Description", slidePanel);

			GameObject scroll = Obj(prefix + "Scroll", slidePanel);
			UIPanel clip = scroll.AddComponent<UIPanel>();
			// The clip window is 600 by 200 units centred on the scroll object. With entries 150
			// units apart, it spans four spacings.
			clip.clipRange = new Vector4(0f, 0f, 600f, 200f);
			scroll.AddComponent<UIDraggablePanel>();
			GameObject grid = Obj(prefix + "Grid", scroll);
			dialog.centerOnChild = grid.AddComponent<UICenterOnChild>();
			for (int i = 0; i < types.Length; i++)
			{
				// Entries are named from their type, e.g. "TNTButton".
				GameObject entry = Button(types[i] + "Button", grid, null, "WeaponClicked");
				// Entry i sits at x = 150 * i, so the 11 weapons run from 0 to 1500.
				entry.transform.localPosition = new Vector3(150f * i, 0f, 0f);
				WeaponButtonNew button = entry.AddComponent<WeaponButtonNew>();
				button.grenadeType = types[i];
				button.consumableType = ConsumableOf(types[i]);
				button.numLeftLabel = Label(types[i] + "Count", entry);
				button.newSprite = Sprite(types[i] + "New", entry, "New");
				// The weapons bought with rubies show a lock until unlocked.
				if (types[i] == GrenadeManager.GrenadeType.Darts || types[i] == GrenadeManager.GrenadeType.Plunger)
				{
					button.lockSprite = Sprite(types[i] + "Lock", entry, "Lock");
					button.gemSprite = Sprite(types[i] + "LockGem", entry, "Gem");
				}
			}

			GrenadeUpgradeDisplay upgrade = Make<GrenadeUpgradeDisplay>(prefix + "Upgrade", slidePanel);
			GameObject upgradeButton = Button("Upgrade" + prefix + "Button", upgrade.gameObject, go, "UpgradeClicked", "UPGRADE");
			// These fields are set by name, so the strings must match GrenadeUpgradeDisplay's
			// field names.
			Set(upgrade, "unlockLevelButton", upgradeButton.GetComponent<UIButton>());
			Set(upgrade, "unlockLevelPrice", Label("Upgrade" + prefix + "Price", upgradeButton));
			Set(upgrade, "nextLevelDescLabel", Label(prefix + "NextLevel", upgrade.gameObject));
			Set(upgrade, "filledStars", Sprites(prefix + "LevelStar", upgrade.gameObject, 4));
			dialog.upgradeDisplay = upgrade;

			dialog.unlockWeaponButton = Button("Unlock" + prefix + "Button", slidePanel, go, "UnlockWeapon", "UNLOCK");
			dialog.unlockWeaponPrice = Label("Unlock" + prefix + "Price", dialog.unlockWeaponButton);

			GameObject buy = Obj(prefix + "BuyPanel", slidePanel);
			BuyWeaponPanelNew buyPanel = buy.AddComponent<BuyWeaponPanelNew>();
			buyPanel.weaponSelect = dialog;
			// The weapon dialog keeps bare names ("BuySlot1"), and the power-up dialog prefixes
			// them ("PowerupBuySlot1").
			string slotPrefix = prefix == "Weapon" ? "" : prefix;
			UILabel[] qty = new UILabel[3];
			UILabel[] cost = new UILabel[3];
			UISprite[] coin = new UISprite[3];
			for (int i = 0; i < 3; i++)
			{
				// Each slot sends BuySlot1, BuySlot2 or BuySlot3 to the buy panel's object, and
				// shows a coin icon beside its quantity and cost.
				GameObject slot = Button(slotPrefix + "BuySlot" + (i + 1), buy, buy, "BuySlot" + (i + 1));
				qty[i] = Label(slotPrefix + "BuyQty" + (i + 1), slot);
				cost[i] = Label(slotPrefix + "BuyCost" + (i + 1), slot);
				coin[i] = Sprite(slotPrefix + "BuyCurrency" + (i + 1), slot, "coin");
			}
			buyPanel.buyQtyLabel1 = qty[0]; buyPanel.buyQtyLabel2 = qty[1]; buyPanel.buyQtyLabel3 = qty[2];
			buyPanel.buyCostLabel1 = cost[0]; buyPanel.buyCostLabel2 = cost[1]; buyPanel.buyCostLabel3 = cost[2];
			buyPanel.coinSprite1 = coin[0]; buyPanel.coinSprite2 = coin[1]; buyPanel.coinSprite3 = coin[2];
			dialog.weaponBuyPanel = buyPanel;

			// The dialog is activated at the end, after all its fields are filled.
			go.SetActive(true);
			return dialog;
		}

		// ---- store: IAP panels and the offerwall choice ----

		static void BuildStore(GameObject root, Menu menu)
		{
			// The offer dialog's three buttons send their messages to the dialog's own object.
			OfferwallDialog offers = Make<OfferwallDialog>("OfferwallDialog", root);
			offers.videoButton = Button("WatchVideoButton", offers.gameObject, offers.gameObject, "VideoClicked", "WATCH VIDEO");
			offers.offerButton = Button("OffersButton", offers.gameObject, offers.gameObject, "OfferClicked", "FREE COINS");
			Button("OfferwallCloseButton", offers.gameObject, offers.gameObject, "CloseClicked", "X");

			// Menu's own coin panel: Menu.Start switches it off for good. IAPPanel.instance and
			// rubyInstance are the panel the broker registered last, the store below.
			menu.iapPanel = IAP("CoinsIAPPanel", root, "Coins", offers, "Coins");
			// The empty prefix gives unprefixed names such as "IAPButton1", while the coin panel's
			// are "CoinsIAPButton1". This panel is not stored on Menu.
			IAP("IAPPanel", root, "Rubies", offers, "");
		}

		static IAPPanel IAP(string name, GameObject parent, string subcategory, OfferwallDialog offers, string prefix)
		{
			GameObject go = Obj(name, parent);
			IAPPanel panel = go.AddComponent<IAPPanel>();
			// The subcategory is "Coins" or "Rubies", from BuildStore.
			panel.subcategory = subcategory;
			panel.offerwallDialog = offers;
			panel.background = Sprite(prefix + "IAPBackground", go).gameObject;
			panel.menuAnchor = Obj(prefix + "IAPMenu", go);
			panel.menuAnchor.AddComponent<UIPanel>();
			// Tells the store buttons each time the panel's contents come up.
			panel.menuAnchor.AddComponent<PanelActiveUtil>();
			panel.loadingAnchor = Label(prefix + "IAPLoading", go, "Loading...").gameObject;
			panel.noAdsLabel = Label(prefix + "NoAdsLabel", panel.menuAnchor, "Any purchase removes ads!");
			// The array holds three store buttons. Focus starts on the first (defaultFocus below).
			panel.buttons = new IAPButton[3];
			for (int i = 0; i < 3; i++)
			{
				panel.buttons[i] = StoreButton(prefix + "IAPButton" + (i + 1), panel.menuAnchor, panel);
			}
			panel.starterBundleButton = StoreButton(prefix + "StarterBundleButton", panel.menuAnchor, panel);
			panel.starterBundleTimeleft = Label(prefix + "StarterBundleTime", panel.starterBundleButton.gameObject);
			panel.dblCoinsGroup = Obj(prefix + "DoubleCoinsGroup", panel.menuAnchor);
			panel.doubleCoinsButton = StoreButton(prefix + "DoubleCoinsButton", panel.dblCoinsGroup, panel);
			panel.doubleCoinsBoughtLabel = Label(prefix + "DoubleCoinsBought", panel.dblCoinsGroup);
			// The coin-conversion button is kept only in stuffToMoveUp and is marked with
			// isConvertCoins.
			IAPButton convert = StoreButton(prefix + "RubyToCoinsButton", panel.menuAnchor, panel);
			convert.isConvertCoins = true;
			// The restore and close buttons send RestoreClicked and OnCloseClicked to the panel's
			// root object.
			panel.restoreButton = Button(prefix + "RestoreButton", panel.menuAnchor, go, "RestoreClicked", "RESTORE");
			panel.stuffToMoveUp = new GameObject[] { convert.gameObject };
			panel.defaultFocus = panel.buttons[0].gameObject;
			Button(prefix + "IAPCloseButton", panel.menuAnchor, go, "OnCloseClicked", "X");
			return panel;
		}

		static IAPButton StoreButton(string name, GameObject parent, IAPPanel panel)
		{
			// Every store button points back at its panel and has name, description, price and
			// sale widgets named from its own name.
			IAPButton button = Clickable<IAPButton>(name, parent);
			button.iapPanel = panel;
			button.productNameLabel = Label(name + "Name", button.gameObject);
			button.productDescriptionLabel = Label(name + "Description", button.gameObject);
			button.productPriceLabel = Label(name + "Price", button.gameObject);
			button.saleSprite = Sprite(name + "Sale", button.gameObject, "Sale");
			return button;
		}

		/// <summary>The "mission complete" banner that slides in during a round.</summary>
		static AchievementBanner BuildBanner(GameObject root)
		{
			GameObject go = Obj("AchievementBanner", root);
			// The banner slides from y = 400 down to y = 250 over 0.3 s.
			Slide(go, new Vector3(0f, 400f, 0f), new Vector3(0f, 250f, 0f), 0.3f);
			go.AddComponent<BoxCollider>();
			// The collider and UIButtonMessage make the banner clickable. No function name is set
			// here.
			go.AddComponent<UIButtonMessage>();
			AchievementBanner banner = go.AddComponent<AchievementBanner>();
			banner.icon = Sprite("BannerIcon", go);
			banner.iconBG = Sprite("BannerIconBG", go);
			banner.weaponIcon = Sprite("BannerWeaponIcon", go);
			banner.weaponIconBG = Sprite("BannerWeaponIconBG", go);
			banner.description = Label("BannerText", go);
			return banner;
		}
	}
}
