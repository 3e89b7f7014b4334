/*
 * Builds the sniper game's scenes and prefabs in code, attaching the game's components and wiring
 * their fields and button messages to each other. RegisterResources first registers builders for
 * the two guns, the katnip pack and the Common and aHUD prefabs under the paths the scripts load.
 * The menu, transition and level builders then assemble each scene from those pieces. Level data
 * sits in a dictionary that is filled on first use, and the bird, waypoint and store-row prefabs
 * are cached in static fields. RegisterResources clears all of these, so after a reset each one is
 * built again on its next use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// The sniper game's scenes, as the editor held them: MainMenu (menu, world map, level select,
	/// level info, gun purchase, store, credits, videos, portraits, daily reward), TransitionScene (the
	/// loading screen that loads a level beside itself) and the level scenes Shoot and Shoot2; and the
	/// resources that its scripts load by path: Common, aHUD and the guns and katnip under Products.
	/// </summary>
	public static partial class Scenes
	{
		/// <summary>
		/// Each wrapper only forwards to the nested Sniper class, so the shared Scenes entry points
		/// keep this game's builders separate from the other game's.
		/// </summary>
		public static void RegisterSniperResources() { Sniper.RegisterResources(); }
		static void BuildMainMenu() { Sniper.BuildMainMenu(); }
		static void BuildTransitionScene() { Sniper.BuildTransitionScene(); }
		static void BuildLevelScene(string levelKey) { Sniper.BuildLevelScene(levelKey); }

		/// <summary>The sniper game's builders and their helpers (nested, so the names stay apart from the other game's).</summary>
		static class Sniper
		{
			/// <summary>Levels in play order (world 1); their elite variants hang off eliteLevelDetails.</summary>
			static readonly string[] SniperLevelKeys = { "W1L1", "W1L2" };

			// Prefabs and data made once per run (after each EngineHost.Reset), shared by the scenes.
			static Dictionary<string, LevelDetails> sniperLevels;
			static GameObject birdPrefab, birdWaypointsPrefab, productRowPrefab, gunRowPrefab;

			internal static void RegisterResources()
			{
				// Clearing the caches here means that objects made before a reset are never handed
				// out again. The next SniperLevel, BirdPrefab or row-prefab call builds them
				// afresh.
				sniperLevels = null;
				birdPrefab = birdWaypointsPrefab = productRowPrefab = gunRowPrefab = null;

				// Each registration passes a builder lambda rather than a finished object. The
				// gun, level and HUD code later fetches these through the same "Products/..."
				// paths.
				Resource("Products/SniperRifle", () => GunProduct("SniperRifle", "Sniper Rifle", 0, g =>
				{
					g.isDefault = true;
					g.productDesc = "Trusty bolt action rifle";
					// The default rifle costs 0 and is flagged as default. Its reload is manual,
					// while the silenced gun below is semi-automatic.
					g.reloadStyle = GunEquippable.ReloadType.Manual;
				}));
				Resource("Products/SilencedSniper", () => GunProduct("SilencedSniper", "Silenced Sniper", 3000, g =>
				{
					g.productDesc = "Quiet shots don't spook the targets";
					g.isSilenced = true;
					g.reloadStyle = GunEquippable.ReloadType.SemiAuto;
					// Both store product ids share one string. priceString is the text shown for
					// that purchase, separate from regularPrice.
					g.googleProductId = g.appleProductId = "silenced_sniper";
					g.priceString = "$0.99";
				}));
				Resource("Products/KatnipPack", () => Prefab("KatnipPack", go =>
				{
					ConsumableItem item = go.AddComponent<ConsumableItem>();
					item.productKey = "KatnipPack";
					item.productName = "Katnip x3";
					item.productDesc = "Slows time down for a perfect shot";
					item.regularPrice = 1500;
					item.displayOrder = 10;
					item.isConsumable = true;
					item.isInventoried = true;
					item.consumableType = InventoryManager.ComsumableType.Focusin;
					item.numberOfConsumables = 3;
				}));
				Resource("Common", () => Prefab("Common", BuildCommon));
				Resource("aHUD", () => Prefab("aHUD", BuildHud));
			}

			// ---- data: guns, levels, the daily bird ----

			static GameObject GunProduct(string key, string name, int price, Action<GunEquippable> setup)
			{
				// Every gun shares these defaults: a 1 second reload, a 0.2 second wait before
				// reloading, an icon under "GunIcons/" plus its key, and the gun row as its store
				// button.
				return Prefab(key, go =>
				{
					GunEquippable gun = go.AddComponent<GunEquippable>();
					gun.productKey = key;
					gun.productName = name;
					gun.regularPrice = price;
					// displayOrder reuses the price, so the rifle gets 0 and the silenced sniper
					// 3000. The katnip pack sets its own order of 10.
					gun.displayOrder = price;
					gun.buttonIconPath = "GunIcons/" + key;
					// The gun row prefab is only built the first time a gun product is made, and
					// the cache then shares it with every later gun.
					gun.buttonPrefab = GunRowPrefab();
					gun.reloadTime = 1f;
					gun.waitToReloadTime = 0.2f;
					// setup runs last, so a product's own lambda can override any default above.
					setup(gun);
				});
			}

			static GunEquippable SniperGun(string key)
			{
				// The path matches the one RegisterResources uses for the gun, so key
				// "SilencedSniper" loads "Products/SilencedSniper".
				return Resources.Load<GunEquippable>("Products/" + key);
			}

			static LevelDetails SniperLevel(string key)
			{
				// The levels are built once, on the first lookup after a reset. Their LevelDetails
				// objects are then shared by the menu, the daily reward manager and the level
				// scenes.
				if (sniperLevels == null)
				{
					sniperLevels = new Dictionary<string, LevelDetails>();
					// The elite variant is made first because W1L1 stores a reference to it. It is
					// not put in the dictionary, so it can only be reached through
					// eliteLevelDetails. It reuses the "Shoot" scene and the W1L1 key, adding a 20
					// second limit and a reward of 2000.
					LevelDetails elite = LevelData("W1L1Elite", "Shoot", "W1L1", SniperGun("SniperRifle"), d =>
					{
						d.isElite = true;
						d.targetName = "Sergeant Barkley (Elite)";
						d.levelConditionsDesc = "Take out the sergeant and his bodyguard within 20 seconds.";
						d.timeLimit = 20f;
						d.rewardAmount = 2000;
					});
					sniperLevels["W1L1"] = LevelData("W1L1", "Shoot", "W1L1", SniperGun("SniperRifle"), d =>
					{
						d.unlocksPreviousElites = true;
						d.eliteLevelDetails = elite;
					});
					// W1L2 plays in "Shoot2" and requires the silenced sniper. It overrides the
					// target name, description and reward, and keeps the shared hint, conditions
					// and star times.
					sniperLevels["W1L2"] = LevelData("W1L2", "Shoot2", "W1L2", SniperGun("SilencedSniper"), d =>
					{
						d.targetName = "Colonel Fang";
						d.targetDescription = "Commander of the river outpost";
						d.rewardAmount = 1500;
					});
				}
				// A key that is not in the dictionary throws KeyNotFoundException. That includes
				// "W1L1Elite", which is never stored.
				return sniperLevels[key];
			}

			static LevelDetails LevelData(string name, string scene, string key, GunEquippable gun, Action<LevelDetails> setup)
			{
				// d is assigned inside the Prefab callback. The method relies on that callback
				// running before Prefab returns; otherwise it would return null.
				LevelDetails d = null;
				Prefab(name, go =>
				{
					d = go.AddComponent<LevelDetails>();
					d.thisLevelSceneName = scene;
					d.levelKey = key;
					d.world = 1;
					d.requiredGun = gun;
					// The target picture path follows the level key, so both W1L1 and its elite
					// variant use "LevelTargets/W1L1".
					d.targetPicturePath = "LevelTargets/" + key;
					d.targetName = "Sergeant Barkley";
					d.targetDescription = "Guard dog of the jungle camp";
					d.targetBackStory = "He chased our kittens out of the jungle.";
					d.levelConditionsDesc = "Take out the sergeant. Spare the kittens.";
					d.levelHint = "Shoot before he spots you: a shot that misses spooks everyone.";
					// These are the same star times for every level: 3 for three stars and 6 for
					// two. A level's setup can replace them.
					d.timeFor3Stars = 3f;
					d.timeFor2Stars = 6f;
					d.delayOnGameOver = 2f;
					// setup runs after the defaults, so each level only lists what it changes. For
					// example, the elite variant replaces levelConditionsDesc with its 20 second
					// rule.
					setup(d);
				});
				return d;
			}

			static LevelDetails[] SniperLevelList()
			{
				// The result follows SniperLevelKeys, giving [W1L1, W1L2]. Each call returns a new
				// array that holds the same cached LevelDetails objects.
				return Array.ConvertAll(SniperLevelKeys, SniperLevel);
			}

			/// <summary>The daily reward bird (DailyRewardManager.birdiePrefab), spawned on the day's level.</summary>
			static GameObject BirdPrefab()
			{
				// The prefab is cached, so the menu gets the same bird object each time until
				// RegisterResources clears the field.
				return birdPrefab ?? (birdPrefab = Prefab("DailyBird", go =>
				{
					go.transform.position = new Vector3(-2f, 3f, 0f);
					// The body box is 0.8 by 0.6 by 1. Because the animal is BIRD, TargetParts
					// adds no head hit point.
					Target bird = TargetParts(go, TargetVisuals.Animal.BIRD, new Vector3(0.8f, 0.6f, 1f));
					bird.isDailyRewardTarget = true;
					// The bird is not required to die. The level's goal stays the regular targets,
					// and the bird only counts for the daily reward.
					bird.requiredDeath = false;
					bird.waypointMover.speed = 0.5f;
				}));
			}

			/// <summary>Where the bird flies (DailyRewardManager.birdieWaypointsPrefab): back and forth, and away.</summary>
			static GameObject BirdWaypointsPrefab()
			{
				return birdWaypointsPrefab ?? (birdWaypointsPrefab = Prefab("BirdWaypoints", go =>
				{
					// Start and turn point at each other, so the bird loops between x -1 and x 1
					// at height 3. The exit at (-9, 4) is marked only by its escape flag and tag.
					VehicleWaypointController start = Waypoint("BirdStart", go, new Vector3(-1f, 3f, 0f));
					start.gameObject.tag = "BirdStartWayPoint";
					VehicleWaypointController turn = Waypoint("BirdTurn", go, new Vector3(1f, 3f, 0f));
					start.nextWayPoints = new[] { turn };
					turn.nextWayPoints = new[] { start };
					VehicleWaypointController exit = Waypoint("BirdExit", go, new Vector3(-9f, 4f, 0f));
					exit.isEscapePoint = true;
					exit.gameObject.tag = "BirdEscapeWayPoint";
				}));
			}

			static VehicleWaypointController Waypoint(string name, GameObject parent, Vector3 position)
			{
				// Each waypoint is a child of parent at the given position, with a
				// VehicleWaypointController on it.
				return Obj(name, parent, position).AddComponent<VehicleWaypointController>();
			}

			// ---- Common: the managers every sniper scene shares (kept by DontDestroy) ----

			static void BuildCommon(GameObject go)
			{
				// DontDestroy keeps the shared managers alive across scene loads. Every sniper
				// scene therefore uses one SoundManager, store manager and GameConfig.
				go.AddComponent<DontDestroy>();
				SoundManager sound = go.AddComponent<SoundManager>();
				sound.musicSource = go.AddComponent<AudioSource>();
				// An empty array rather than null, so code that walks the explicitly loaded sounds
				// finds none.
				sound.explicitlyLoadedSounds = new string[0];
				go.AddComponent<SoundList>();
				go.AddComponent<VersusStoreManager>();
				GameConfig config = go.AddComponent<GameConfig>();
				// These phrases are the lines available when a bad guy is hit.
				config.hitBadGuyPhrases = new[] { "Ruff day, huh?", "Play DEAD!", "Bone apetit!", "Pawsome shot!" };
			}

			// ---- MainMenu ----

			internal static void BuildMainMenu()
			{
				// The ObjectBroker is made first, before Common and the managers that are added
				// after it.
				Obj("ObjectBroker").AddComponent<ObjectBroker>();
				UnityEngine.Object.Instantiate(Resources.Load("Common"));
				// The level manager gets the full level list in play order, W1L1 then W1L2.
				Obj("KittensLevelManager").AddComponent<KittensLevelManager>().levelDetailArray = SniperLevelList();

				DailyRewardManager daily = Obj("DailyRewardManager").AddComponent<DailyRewardManager>();
				// W1L1 is the unlock threshold for the daily reward. Because levels are cached,
				// this is the same object as the first entry of allLevelsList.
				daily.minLevelToUnlockDailyReward = SniperLevel("W1L1");
				daily.allLevelsList = SniperLevelList();
				daily.birdiePrefab = BirdPrefab();
				daily.birdieWaypointsPrefab = BirdWaypointsPrefab();

				// A SocialManager is created only while SocialManager.instance is null.
				if (SocialManager.instance == null)
				{
					Obj("SocialManager").AddComponent<SocialManager>();
				}

				GameObject root = Obj("MenuRoot");
				Camera uiCamera = UiCamera("MenuCamera", root);
				// The dialog is switched on explicitly after it is built.
				BuildDialog("Dialog", root).gameObject.SetActive(true);

				// Videos is created before the menu panel so the menu's Videos button can target
				// it. BuildVideos fills it in near the end.
				GameObject videosGo = Obj("Videos", root);
				GameObject menuGo = Panel("MainMenuPanel", root);
				MainMenuDemo menu = menuGo.AddComponent<MainMenuDemo>();
				Label("MenuTitle", menuGo, "Main Menu");
				CoinsLabel("Coins", menuGo, InventoryManager.ComsumableType.Coins);
				TextButton("MapButton", menuGo, menuGo, "ShowWorldButtons", "Play");
				TextButton("CreditsButton", menuGo, menuGo, "ShowCredits", "Credits");
				TextButton("ShareButton", menuGo, menuGo, "FBClicked", "Share");
				TextButton("OfferwallButton", menuGo, menuGo, "OfferWallClicked", "Free Cash");
				menu.videoButton = TextButton("VideosButton", menuGo, videosGo, "Show", "Videos");
				GameObject portalGo = Obj("SessionMButton", menuGo);
				// The collider gives the portal button something to receive taps. Its badge and
				// count label are children of the same object.
				portalGo.AddComponent<BoxCollider>();
				SessionMButton portal = portalGo.AddComponent<SessionMButton>();
				portal.badgeSprite = Make<UISprite>("SessionMBadge", portalGo);
				portal.label = Label("SessionMCount", portalGo);

				BuildWorldMap(root);
				BuildWorldSelect(root, uiCamera);
				LevelInfoPanel info = BuildLevelInfo(Obj("LevelInfoPanel", root));
				// This runs after the world select and info panel exist, so every level button
				// found here gets the shared info panel. Passing true also includes inactive
				// children. The info panel's own display already points at info and is skipped.
				foreach (LevelDetailDisplay button in root.GetComponentsInChildren<LevelDetailDisplay>(true))
				{
					if (button.infoPanel == null)
					{
						button.infoPanel = info;
					}
				}
				BuildBuyGunPanel(Obj("BuyGunPanel", root));
				BuildStore(Obj("ProductPanel", root));
				BuildCredits(Obj("Credits", root));
				BuildVideos(videosGo);
				BuildPortraitSelect(Obj("PortraitSelect", root));
				BuildOfferwallDialog(Obj("OfferwallDialog", root));
				// The loading animation is added last, under the menu root.
				BuildLoading(root);
			}

			/// <summary>PreWorldSelect: the map of the three worlds, slid in by worldButtonsTween and zoomed by showWorldTweens.</summary>
			static void BuildWorldMap(GameObject root)
			{
				GameObject go = Obj("PreWorldSelect", root);
				PreWorldSelect map = go.AddComponent<PreWorldSelect>();
				GameObject slide = Panel("WorldMap", go);
				// The map slides in over 0.45 seconds from 720 local units below its place.
				map.worldButtonsTween = Tween<TweenPosition>(slide, 0.45f);
				map.worldButtonsTween.from = new Vector3(0f, -720f, 0f);
				GameObject zoom = Obj("MapZoom", slide);
				map.showWorldTweens = zoom;
				// The zoom object has its own position tween and a scale tween to 3 times size.
				// Both take 0.5 seconds and are reached through showWorldTweens.
				Tween<TweenPosition>(zoom, 0.5f);
				Tween<TweenScale>(zoom, 0.5f).to = Vector3.one * 3f;

				map.buttonGroup = Obj("WorldButtons", zoom);
				string[] worlds = { "Jungle", "Desert", "Dogma City" };
				for (int w = 1; w <= 3; w++)
				{
					// World w sends "LoadLevel" plus w to the map, so the Desert button sends
					// LoadLevel2. Each button carries a daily bird marker for its world number.
					GameObject button = TextButton("World" + w + "Button", map.buttonGroup, go, "LoadLevel" + w, worlds[w - 1]);
					WorldDailyRwd marker = button.AddComponent<WorldDailyRwd>();
					marker.world = w;
					marker.dailyRewardVisual = Label("World" + w + "DailyBird", button, "Daily bird!").gameObject;
				}
				TextButton("CatSelectButton", map.buttonGroup, go, "ShowCatSelect", "Pick Your Assassin");
				// The back button sits under the zoom object rather than the button group.
				map.closeButton = TextButton("CloseMap", zoom, go, "HideMap", "Back");
			}

			/// <summary>WorldSelect: one map per world, each a draggable panel of level buttons.</summary>
			static void BuildWorldSelect(GameObject root, Camera uiCamera)
			{
				GameObject go = Obj("WorldSelect", root);
				WorldSelect select = go.AddComponent<WorldSelect>();
				select.uiCamera = uiCamera;
				// Index w-1 holds world w's map and draggable panel, so world 3 uses slot 2.
				UIDraggablePanel[] draggables = new UIDraggablePanel[3];
				GameObject[] maps = new GameObject[3];
				for (int w = 1; w <= 3; w++)
				{
					maps[w - 1] = Obj("World" + w + "Map", go);
					GameObject levels = Panel("World" + w + "Levels", maps[w - 1]);
					draggables[w - 1] = levels.AddComponent<UIDraggablePanel>();
				}
				select.worldMap1 = maps[0];
				select.worldMap2 = maps[1];
				select.worldMap3 = maps[2];
				select.world1Draggable = draggables[0];
				select.world2Draggable = draggables[1];
				select.world3Draggable = draggables[2];

				// Buttons are laid out left to right 200 apart, so W1L1 sits at x -300 and W1L2 at
				// x -100.
				float x = -300f;
				foreach (LevelDetails level in SniperLevelList())
				{
					// Each button goes on the draggable panel of its level's world, at index
					// world-1. A world number outside 1..3 would throw IndexOutOfRangeException.
					GameObject button = Button("Mission" + level.levelKey, draggables[level.world - 1].gameObject, null, "ViewLevel");
					button.transform.localPosition = new Vector3(x, 0f, 0f);
					x += 200f;
					DetailDisplay(button, level.levelKey, level);
				}

				GameObject controls = Obj("MapControls", go);
				TextButton("MapBack", controls, go, "Hide", "World Map");
				TextButton("MapMenu", controls, go, "HideToMenu", "Menu");
				TextButton("StoreButton", controls, go, "OpenStore", "Store");
				// Show puts the options slide back in its closed place
				select.optionsSlide = Tween<TweenPosition>(Obj("OptionsSlide", go), 0.3f);
				// The options slide tweens over 0.3 seconds from 200 local units below.
				select.optionsSlide.from = new Vector3(0f, -200f, 0f);
			}

			/// <summary>LevelInfoPanel (menu scene, and the prefab the HUD shows in a level): mission details, normal/elite choice, play.</summary>
			static LevelInfoPanel BuildLevelInfo(GameObject go)
			{
				LevelInfoPanel info = go.AddComponent<LevelInfoPanel>();
				GameObject window = Panel("LevelInfoWindow", go);
				GameObject detail = Obj("LevelDetail", window);
				// The info display is created with no level, and its prefix is "Info". Setting
				// infoPanel here means the main menu loop leaves this display as it is.
				info.detailDisplay = DetailDisplay(detail, "Info", null);
				info.detailDisplay.infoPanel = info;
				info.detailDisplay.targetDescLabel = Label("InfoDescription", detail);
				info.detailDisplay.targetBackStoryLabel = Label("InfoStory", detail);
				info.detailDisplay.levelConditionsLabel = Label("InfoConditions", detail);
				info.detailDisplay.levelRewardLabel = Label("InfoReward", detail);
				info.detailDisplay.eliteLabel = Label("InfoElite", detail, "ELITE MODE");

				info.modeSelectGroup = Obj("ModeSelect", window);
				// Both checkboxes share the ModeSelect root, so selecting one unchecks the other.
				// The captions are "Normal" and "Elite".
				info.easyCheckbox = ModeCheckbox("EasyCheckbox", info, "Easy", "Normal");
				info.eliteCheckbox = ModeCheckbox("EliteCheckbox", info, "Elite", "Elite");
				// Play is sent to the detail object, which holds the LevelDetailDisplay, not to
				// the panel. Back goes to the panel's Hide.
				TextButton("PlayButton", window, detail, "PlayClicked", "Assassinate");
				TextButton("CloseInfo", window, go, "Hide", "Back");
				return info;
			}

			static UICheckbox ModeCheckbox(string name, LevelInfoPanel info, string mode, string text)
			{
				// With mode "Easy", a tap sends "EasyTapped" and the checkbox calls
				// "EasySelected", both on the info panel.
				GameObject go = TextButton(name, info.modeSelectGroup, info.gameObject, mode + "Tapped", text);
				UICheckbox box = go.AddComponent<UICheckbox>();
				box.radioButtonRoot = info.modeSelectGroup.transform;
				box.eventReceiver = info.gameObject;
				box.functionName = mode + "Selected";
				return box;
			}

			/// <summary>A LevelDetailDisplay with its labels and stars (prefix names them uniquely on screen).</summary>
			static LevelDetailDisplay DetailDisplay(GameObject go, string prefix, LevelDetails level)
			{
				// level may be null; the info panel and the HUD's result panels pass none.
				LevelDetailDisplay d = go.AddComponent<LevelDetailDisplay>();
				d.levelDetails = level;
				// This starts as an empty array. The HUD's result panels replace it with their own
				// buttons.
				d.gameOverButtons = new GameObject[0];
				// The prefix keeps names apart. For example, "Success" gives SuccessPicture,
				// SuccessTarget and SuccessStar1 through SuccessStar3Off.
				d.targetTex = Make<UITexture>(prefix + "Picture", go);
				d.targetNameLabel = Label(prefix + "Target", go);
				d.lockedLabel = Label(prefix + "Locked", go);
				d.newMissionLabel = Label(prefix + "New", go, "NEW MISSION");
				d.hScoreLblLabel = Label(prefix + "HighScoreCaption", go);
				d.hScoreLabel = Label(prefix + "HighScore", go);
				d.star1On = Make<UISprite>(prefix + "Star1", go);
				d.star1Off = Make<UISprite>(prefix + "Star1Off", go);
				d.star2On = Make<UISprite>(prefix + "Star2", go);
				d.star2Off = Make<UISprite>(prefix + "Star2Off", go);
				d.star3On = Make<UISprite>(prefix + "Star3", go);
				d.star3Off = Make<UISprite>(prefix + "Star3Off", go);
				// The daily bird visual is an animated object with its reward label as a child.
				d.dailyRewardVisual = Obj(prefix + "DailyBird", go);
				d.dailyRewardVisual.AddComponent<UISpriteAnimation>();
				d.dailyRewardLabel = Label(prefix + "DailyReward", d.dailyRewardVisual, "Daily reward: shoot the bird!");
				return d;
			}

			static void BuildBuyGunPanel(GameObject go)
			{
				BuyGunPanel panel = go.AddComponent<BuyGunPanel>();
				GameObject window = Panel("BuyGunWindow", go);
				Label("BuyGunTitle", window, "Weapon required");
				panel.gunTexture = Make<UITexture>("GunTexture", window);
				panel.youNeedLabel = Label("YouNeed", window);
				panel.priceLabel = Label("GunPrice", window);
				panel.priceDisplayScript = Make<InAppPriceDisplay>("GunIapPrice", window);
				// The store price label is added to the same object as the price display script.
				panel.priceDisplayScript.priceLabel = panel.priceDisplayScript.gameObject.AddComponent<UILabel>();
				TextButton("BuyGunCoins", window, go, "BuyClicked", "Buy with cash");
				TextButton("BuyGunIap", window, go, "BuyIapClicked", "Buy now");
				TextButton("CloseBuyGun", window, go, "Hide", "Close");
			}

			/// <summary>The store (ProductPanel): its rows are made from the products' button prefabs.</summary>
			static ProductPanel BuildStore(GameObject go)
			{
				ProductPanel store = go.AddComponent<ProductPanel>();
				GameObject window = Panel("StoreWindow", go);
				Label("StoreTitle", window, "Store");
				CoinsLabel("StoreCoins", window, InventoryManager.ComsumableType.Coins);
				store.listRoot = Obj("ProductList", window).transform;
				// Rows for products without their own button prefab, such as the katnip pack, have
				// no gun-specific fields. The guns set buttonPrefab to the gun row instead.
				store.defaultButtonPrefab = ProductRowPrefab();
				TextButton("CloseStore", window, go, "CloseClicked", "Close");
				return store;
			}

			/// <summary>A store row: a tap on the row buys or equips it (ProductButton.OnClick).</summary>
			static GameObject ProductRowPrefab()
			{
				// The row prefab is built once per reset and then shared.
				return productRowPrefab ?? (productRowPrefab = Prefab("ProductRow", go => ProductRow(go)));
			}

			static GameObject GunRowPrefab()
			{
				return gunRowPrefab ?? (gunRowPrefab = Prefab("GunRow", go =>
				{
					// A gun row is a product row plus GunButtonDetails. It has extra labels for
					// the silenced and reload properties.
					ProductRow(go);
					GunButtonDetails details = go.AddComponent<GunButtonDetails>();
					details.silenced = Label("Silenced", go);
					details.reload = Label("Reload", go);
				}));
			}

			static void ProductRow(GameObject go)
			{
				// The collider lets the row itself receive the tap. All of its labels and the icon
				// are children of the row.
				go.AddComponent<BoxCollider>();
				ProductButton row = go.AddComponent<ProductButton>();
				row.nameLabel = Label("Name", go);
				row.descriptionLabel = Label("Description", go);
				row.priceLabel = Label("Price", go);
				row.buyLabel = Label("Buy", go);
				row.iconTexture = Make<UITexture>("Icon", go);
			}

			static void BuildCredits(GameObject go)
			{
				Credits credits = go.AddComponent<Credits>();
				credits.mainPanel = Panel("CreditsPanel", go);
				Label("CreditsText", credits.mainPanel, "Credits / Design, code, art and sound by the studio team");
				TextButton("DeveloperButton", credits.mainPanel, go, "ShowBrinerex", "Developer");
				TextButton("PartnerButton", credits.mainPanel, go, "ShowMosaic", "Partners");
				// Link buttons get no target or message; clicks are left to the WebLink component.
				LinkButton("FacebookLink", credits.mainPanel, GameConfig.WEB_LINKS.FACEBOOK, "Facebook");
				LinkButton("TwitterLink", credits.mainPanel, GameConfig.WEB_LINKS.TWITTER, "Twitter");
				LinkButton("StudioLink", credits.mainPanel, GameConfig.WEB_LINKS.TPM, "Studio");
				TextButton("CloseCredits", credits.mainPanel, go, "Hide", "Close");
				// The developer and partner pages sit inside the main panel. Their Back buttons
				// send ClosePage to the credits object.
				credits.brinerexPage = Obj("DeveloperPage", credits.mainPanel);
				Label("DeveloperText", credits.brinerexPage, "Developed by the studio");
				TextButton("CloseDeveloper", credits.brinerexPage, go, "ClosePage", "Back");
				credits.mosaicPage = Obj("PartnerPage", credits.mainPanel);
				Label("PartnerText", credits.mosaicPage, "Made with the support of our partners");
				TextButton("PartnerSite", credits.mosaicPage, go, "MosaicClicked", "Partner studio");
				TextButton("FundSite", credits.mosaicPage, go, "BellFund", "Fund");
				TextButton("ClosePartner", credits.mosaicPage, go, "ClosePage", "Back");
			}

			static void BuildVideos(GameObject go)
			{
				Videos videos = go.AddComponent<Videos>();
				GameObject window = Panel("VideosWindow", go);
				// TpmVid1 is the same key the informant's videoKey uses in the level scenes.
				videos.tpmVideo1Key = "TpmVid1";
				videos.tpmVideo2Key = "TpmVid2";
				videos.tpmVideo3Key = "TpmVid3";
				Label("VideosTitle", window, "Videos");
				UILabel[] texts = new UILabel[6], badges = new UILabel[6];
				string[] names = { "Cinematic1", "Cinematic2", "Cinematic3", "Clip1", "Clip2", "Clip3" };
				string[] calls = { "Video1Clicked", "Video2Clicked", "Video3Clicked", "Tpm1Clicked", "Tpm2Clicked", "Tpm3Clicked" };
				string[] titles = { "The Jungle", "The Desert I", "The Desert II", "Studio Clip 1", "Studio Clip 2", "Studio Clip 3" };
				// The three arrays run in parallel. Entries 0 to 2 are the cinematics and 3 to 5
				// the clips, which is how the labels are split below.
				for (int i = 0; i < 6; i++)
				{
					GameObject button = Button(names[i], window, go, calls[i]);
					texts[i] = Label(names[i] + "Title", button, titles[i]);
					badges[i] = Label(names[i] + "New", button, "NEW");
				}
				videos.cin1Label = texts[0]; videos.cin2Label = texts[1]; videos.cin3Label = texts[2];
				videos.tpm1Label = texts[3]; videos.tpm2Label = texts[4]; videos.tpm3Label = texts[5];
				videos.newCin1Label = badges[0]; videos.newCin2Label = badges[1]; videos.newCin3Label = badges[2];
				videos.new1Label = badges[3]; videos.new2Label = badges[4]; videos.new3Label = badges[5];
				TextButton("CloseVideos", window, go, "Hide", "Close");
			}

			static void BuildPortraitSelect(GameObject go)
			{
				PortraitSelect select = go.AddComponent<PortraitSelect>();
				GameObject window = Panel("PortraitWindow", go);
				Label("PortraitTitle", window, "Pick Your Assassin");
				// Each portrait button holds a texture that serves as that choice's background.
				select.defaultBG = Make<UITexture>("DefaultSelected", TextButton("DefaultPortrait", window, go, "SelectDefault", "Classic"));
				select.contestBG = Make<UITexture>("ContestSelected", TextButton("ContestPortrait", window, go, "SelectContest", "Contest winner"));
				TextButton("ClosePortraits", window, go, "Hide", "Done");
			}

			static void BuildOfferwallDialog(GameObject go)
			{
				OfferwallDialog offers = go.AddComponent<OfferwallDialog>();
				GameObject window = Panel("OfferwallWindow", go);
				Label("OfferwallTitle", window, "Earn free cash!");
				offers.videoButton = TextButton("OfferwallVideo", window, go, "VideoClicked", "Watch a video");
				offers.offerButton = TextButton("OfferwallOffers", window, go, "OfferClicked", "Complete offers");
				TextButton("OfferwallClose", window, go, "CloseClicked", "Close");
			}

			static void BuildLoading(GameObject parent)
			{
				LoadingAnimation loading = Make<LoadingAnimation>("LoadingAnimation", parent);
				// The overlay holds the spinner and hint label. The spinner object gets both a
				// sprite animation and a sprite.
				loading.parentObj = Obj("LoadingOverlay", loading.gameObject);
				loading.animation = Make<UISpriteAnimation>("LoadingSpinner", loading.parentObj);
				loading.animation.gameObject.AddComponent<UISprite>();
				loading.hintLabel = Label("LoadingHint", loading.parentObj);
			}

			// ---- TransitionScene ----

			internal static void BuildTransitionScene()
			{
				GameObject go = Obj("LoadNextLevel");
				// The transition scene is one panel that holds the loader and its hint and loading
				// labels.
				go.AddComponent<UIPanel>();
				LoadNextLevel loader = go.AddComponent<LoadNextLevel>();
				loader.hintText = Label("LoadingHintText", go);
				loader.loadingText = Label("LoadingText", go);
			}

			// ---- level scenes ----

			/// <summary>
			/// A level: the sergeant (required) walks right past the crosshair's start and escapes on the far
			/// right; a kitten (innocent) sits on the left, the informant (quiz character) between them;
			/// in elite mode a bodyguard stands beside the sergeant. The camera sees x -8.9..8.9, y -5..5.
			/// </summary>
			internal static void BuildLevelScene(string levelKey)
			{
				Obj("ObjectBroker").AddComponent<ObjectBroker>();
				// The level's data comes from the shared cache, and an unknown levelKey throws
				// here. Every level uses the same layout below; only this data differs.
				LevelDetails level = SniperLevel(levelKey);
				// named after its scene, as the level's own prefab was (the first level's name starts
				// the progression report)
				UnityEngine.Object.Instantiate(level.gameObject).name = level.thisLevelSceneName;

				// The camera sits at z -10 looking along +z, so the targets at z 0 lie in front of
				// it.
				GameObject cameraGo = Obj("Main Camera", null, new Vector3(0f, 0f, -10f));
				cameraGo.tag = "MainCamera";
				Camera camera = cameraGo.AddComponent<Camera>();
				camera.orthographic = true;
				// An orthographic size of 5 gives half-heights of 5, which is the y range -5..5.
				camera.orthographicSize = 5f;

				Obj("GameController").AddComponent<KittensGameController>();

				GameObject targets = Obj("Targets");
				// The sergeant starts at x -0.2, walks to the post at 0.4 at speed 0.1, then
				// continues to the exit at 8. That exit is also his only escape point.
				Target dog = LevelTarget("Sergeant", targets, new Vector3(-0.2f, 0f, 0f), TargetVisuals.Animal.DOG);
				dog.waypointMover.speed = 0.1f;
				VehicleWaypointController post = Waypoint("SergeantPost", targets, new Vector3(0.4f, 0f, 0f));
				VehicleWaypointController exit = Waypoint("SergeantExit", targets, new Vector3(8f, 0f, 0f));
				exit.isEscapePoint = true;
				post.nextWayPoints = new[] { exit };
				dog.waypointMover.firstWayPoint = post;
				dog.waypointMover.escapeWayPointList = new[] { exit };

				Target kitten = LevelTarget("Kitten", targets, new Vector3(-5f, 0f, 0f), TargetVisuals.Animal.CAT);
				// Both flags are false: the kitten is neither required nor an acceptable death.
				kitten.requiredDeath = false;
				kitten.acceptableDeath = false;

				// The informant stands at (-3, 0.5), between the kitten and the sergeant. It is a
				// dog target that does not have to die, and it carries the quiz data.
				Target informant = LevelTarget("Informant", targets, new Vector3(-3f, 0.5f, 0f), TargetVisuals.Animal.DOG);
				informant.requiredDeath = false;
				TPMCharacter tpm = informant.gameObject.AddComponent<TPMCharacter>();
				tpm.characterName = "The Informant";
				tpm.question = "Which studio made the informant's web series?";
				tpm.answer1 = "The jungle studio";
				tpm.answer2 = "The city studio";
				tpm.answer3 = "The desert studio";
				tpm.answer4 = "None of them";
				tpm.correctAnswer = 2;
				tpm.videoKey = "TpmVid1";

				// The bodyguard is placed under an EliteElement object, away from the regular
				// targets.
				GameObject eliteOnly = Obj("EliteGuards", targets);
				eliteOnly.AddComponent<EliteElement>();
				LevelTarget("Bodyguard", eliteOnly, new Vector3(2f, 0f, 0f), TargetVisuals.Animal.DOG);
			}

			static Target LevelTarget(string name, GameObject parent, Vector3 position, TargetVisuals.Animal animal)
			{
				GameObject go = Obj(name, parent, position);
				// Every level target uses a 1 by 1.4 body box. The head box is placed from that
				// size in TargetParts.
				return TargetParts(go, animal, new Vector3(1f, 1.4f, 1f));
			}

			/// <summary>A Target on go: mover, model (TargetVisuals + clips), a head hit point above a body hit point.</summary>
			static Target TargetParts(GameObject go, TargetVisuals.Animal animal, Vector3 bodySize)
			{
				Target target = go.AddComponent<Target>();
				// The mover is added to the target's own object, and the model with its animations
				// is a child.
				target.waypointMover = go.AddComponent<VehicleController>();
				GameObject model = Obj(go.name + "Model", go);
				TargetVisuals visuals = model.AddComponent<TargetVisuals>();
				visuals.animalType = animal;
				visuals.headAccessories = new Renderer[0];
				target.anim = model.AddComponent<Animation>();
				// Each clip is an empty one-second clip registered under its own name, so calls by
				// these names can find a clip.
				foreach (string clip in new[] { "idle", "walk", "run", "death", "death02", "death03", "bodyShot", "crawl", "deadHeadshot", "celebrate1", "celebrate2", "peek" })
				{
					target.anim.AddClip(new AnimationClip { name = clip, length = 1f }, clip);
				}
				// a startled target runs for its escape point two seconds after the shot it heard
				target.anim.AddClip(new AnimationClip { name = "startled", length = 2f }, "startled");
				// The head sits above the body. For a level target, 1.4 / 2 + 0.4 gives y 1.1.
				// Birds only get a body hit point.
				if (animal != TargetVisuals.Animal.BIRD)
				{
					HitPoint(go.name + "Head", go, target, new Vector3(0f, bodySize.y / 2f + 0.4f, 0f), new Vector3(0.6f, 0.6f, 1f), true);
				}
				HitPoint(go.name + "Body", go, target, Vector3.zero, bodySize, false);
				return target;
			}

			static void HitPoint(string name, GameObject parent, Target target, Vector3 position, Vector3 size, bool head)
			{
				GameObject go = Obj(name, parent, position);
				// Both head and body boxes are tagged "Enemy" and point back to their Target
				// through belongsTo.
				go.tag = "Enemy";
				go.AddComponent<BoxCollider>().size = size;
				TargetHitPoint hit = go.AddComponent<TargetHitPoint>();
				hit.isHead = head;
				hit.belongsTo = target;
			}

			// ---- aHUD: the in-game HUD prefab that KittensGameController loads ----

			static void BuildHud(GameObject root)
			{
				// kept away from the level so that shots (rays from the level camera) pass no HUD collider;
				// scaled as NGUI's UIRoot does, so that one local unit is one pixel
				root.transform.position = new Vector3(0f, 1000f, 0f);
				// 2/720 makes 720 local units span 2 world units, which is the full height seen by
				// a UI camera with orthographic size 1.
				root.transform.localScale = Vector3.one * (2f / 720f);
				InGameHud hud = root.AddComponent<InGameHud>();
				hud.uiCamera = UiCamera("HudCamera", root);

				hud.gunSightPanel = Panel("GunSight", root);
				GameObject gunGo = Obj("Crosshair", hud.gunSightPanel);
				Gun gun = gunGo.AddComponent<Gun>();
				gun.uiCamera = hud.uiCamera;
				// If no other gun is set, the crosshair falls back to the default rifle, which is
				// loaded by its product path.
				gun.fallBackGun = SniperGun("SniperRifle");
				gun.crosshairWidget = Make<UISprite>("CrosshairSprite", gunGo).gameObject;
				gun.bulletFG = Make<UISprite>("BulletFG", gunGo);
				gun.bulletBG = Make<UISprite>("BulletBG", gunGo);
				gun.reloadProgress = SliderBar("ReloadBar", gunGo);
				GameObject scope = Obj("Scope", gunGo);
				// Bringing in the scope scales it to 1.5 over 0.3 seconds. The kickback is a 0.1
				// second position tween on the same scope object.
				gun.bringInScope = Tween<TweenScale>(scope, 0.3f);
				gun.bringInScope.to = Vector3.one * 1.5f;
				gun.kickbackScope = Tween<TweenPosition>(scope, 0.1f);

				GameObject panel = hud.hudPanel = Panel("HudPanel", root);
				hud.levelNameLabel = Label("LevelName", panel);
				hud.timelimitCountdown = Label("TimeLeft", panel);
				hud.startCountdown = Label("Countdown", panel);
				hud.slowMoCountdown = Make<CountDown>("SlowMo", panel);
				hud.slowMoCountdown.label = Label("SlowMoTime", hud.slowMoCountdown.gameObject);
				TextButton("PauseButton", panel, root, "ShowPause", "Pause");
				hud.focusinButton = TextButton("FocusButton", panel, root, "Focus", "Katnip");
				// The katnip button shows the Focusin count as a child label.
				CoinsLabel("KatnipCount", hud.focusinButton, InventoryManager.ComsumableType.Focusin);
				// Fire goes straight to the crosshair object that holds the Gun, not to the HUD.
				hud.fireButton = TextButton("FireButton", panel, gunGo, "Fire", "Fire");
				hud.promptRecalibButton = TextButton("RecalibratePrompt", panel, root, "RecalibrateClicked", "Recalibrate?");
				hud.reloadingBullet = Make<UISprite>("ReloadingBullet", panel).gameObject;
				hud.dailyRewardBullets = Obj("DailyBullets", panel);
				hud.dailyRewardBullet1 = SliderBar("Bullet1", hud.dailyRewardBullets);
				hud.dailyRewardBullet2 = SliderBar("Bullet2", hud.dailyRewardBullets);
				hud.dailyRewardBullet3 = SliderBar("Bullet3", hud.dailyRewardBullets);
				hud.hudPortrait = Make<PortraitWidget>("Portrait", panel);
				// The portrait is given the crosshair's transform as its cursor.
				hud.hudPortrait.cursor = gunGo.transform;
				hud.hudPortrait.portraitBG = Make<UITexture>("PortraitBG", hud.hudPortrait.gameObject);
				hud.hudPortrait.portraitFG = Make<UITexture>("PortraitFG", hud.hudPortrait.gameObject);
				hud.speechBubbleText = Label("SpeechBubble", panel);
				hud.speechBubbleTween = Tween<TweenScale>(hud.speechBubbleText.gameObject, 0.3f);
				// The speech bubble tweens in from zero scale over 0.3 seconds.
				hud.speechBubbleTween.from = Vector3.zero;

				GameObject win = hud.missionSucceededPanel = Panel("MissionSucceeded", root);
				Label("SuccessTitle", win, "Mission Accomplished!");
				LevelDetailDisplay winDetails = DetailDisplay(Obj("SuccessDetails", win), "Success", null);
				winDetails.scoreLabel = Label("SuccessScore", winDetails.gameObject);
				winDetails.levelRewardLabel = Label("SuccessReward", winDetails.gameObject);
				// Only the success panel's display gets the Next button. The retry and menu
				// buttons send to the HUD root.
				winDetails.gameOverButtons = new[]
				{
					TextButton("NextButton", win, root, "NextClicked", "Next"),
					TextButton("RetryButton", win, root, "RetryClicked", "Retry"),
					TextButton("MenuButton", win, root, "MenuClicked", "Menu"),
				};
				hud.missionSuccessBuckWidget = CoinsLabel("SuccessCoins", win, InventoryManager.ComsumableType.Coins);

				GameObject fail = hud.missionFailedPanel = Panel("MissionFailed", root);
				Label("FailTitle", fail, "Mission Failed");
				hud.missionFailLabel = Label("FailReason", fail);
				hud.missionHintLabel = Label("FailHint", fail);
				LevelDetailDisplay failDetails = DetailDisplay(Obj("FailDetails", fail), "Fail", null);
				failDetails.retryButton = TextButton("FailRetryButton", fail, root, "RetryClicked", "Retry");
				// The fail panel's retry button is also its first game-over button.
				failDetails.gameOverButtons = new[] { failDetails.retryButton, TextButton("FailMenuButton", fail, root, "MenuClicked", "Menu") };
				TextButton("NeedHelpButton", fail, root, "ShowStore", "Need help?");

				GameObject bird = hud.dailyRewardPanel = Panel("DailyRewardPanel", root);
				Label("BirdTitle", bird, "Daily bird down! Cash reward:");
				hud.dailyRewardAmtLabel = Label("BirdReward", bird);
				hud.dailyRewardNextButton = TextButton("BirdNextButton", bird, root, "NextClicked", "Next");

				hud.preAdPanel = Panel("PreAdPanel", root);
				Label("PreAdText", hud.preAdPanel, "Loading...");

				GameObject pause = hud.pauseMenu = Panel("PauseMenu", root);
				TweenScale pauseTween = Tween<TweenScale>(pause, 0.2f);
				// The pause menu grows from 0.01 scale over 0.2 seconds.
				pauseTween.from = Vector3.one * 0.01f;
				hud.pauseMenuTween = pauseTween;
				hud.pauseMenuBG = Make<UISprite>("PauseBG", pause).gameObject;
				Label("PauseTitle", pause, "Paused");
				TextButton("ResumeButton", pause, root, "HidePause", "Resume");
				TextButton("PauseRetryButton", pause, root, "RetryNowClicked", "Restart");
				TextButton("PauseMenuButton", pause, root, "MenuClicked", "Menu");
				TextButton("PauseRecalibrate", pause, root, "RecalibrateClicked", "Recalibrate");
				hud.vibrateToggle = OptionToggle("VibrateToggle", pause, ToggleMusic.ToggleType.Vibrate, "Vibrate");

				hud.tutorial = BuildTutorial(Panel("Tutorial", root));

				UnlockDialog unlock = hud.unlockDialog = Make<UnlockDialog>("UnlockDialog", root);
				unlock.gameObject.AddComponent<UIPanel>();
				Label("UnlockTitle", unlock.gameObject, "Unlocked!");
				unlock.weaponNameLabel = Label("UnlockedWeapon", unlock.gameObject);
				unlock.weaponTex = Make<UITexture>("UnlockedIcon", unlock.gameObject);
				TextButton("EquipButton", unlock.gameObject, unlock.gameObject, "EquipClicked", "Equip");
				TextButton("CloseUnlock", unlock.gameObject, unlock.gameObject, "CloseClicked", "Close");

				hud.tpmQuizDialog = BuildQuiz(Panel("TpmQuiz", root));

				hud.levelInfoParent = Obj("LevelInfoParent", root).transform;
				// Each BuildHud run builds new prefabs for the level info panel and the store,
				// using the same builders as the main menu.
				hud.levelInfoPanelPrefab = Prefab("LevelInfoPanel", go => BuildLevelInfo(go));
				hud.storePrefab = Prefab("StorePanel", go => BuildStore(go));
				BuildLoading(root);
				// As in the menu, the dialog is built last and switched on.
				BuildDialog("Dialog", root).gameObject.SetActive(true);
			}

			/// <summary>The first-run walkthrough: a tap anywhere (TutorialTap) moves it on.</summary>
			static TutorialScript BuildTutorial(GameObject go)
			{
				TutorialScript tutorial = go.AddComponent<TutorialScript>();
				tutorial.descriptionLabel = Label("TutorialText", go);
				tutorial.chooseLabel = Label("TutorialChoice", go, "The paw fires as soon as you press it. Tap to start!");
				tutorial.tiltArrowUp = Make<UITexture>("TiltUpArrow", go);
				tutorial.tiltArrowSide = Make<UITexture>("TiltSideArrow", go);
				// The two phone tilts and the cat paw each get a looping ping-pong tween.
				tutorial.tiltSideTween = LoopTween(Obj("TiltSidePhone", go));
				tutorial.tiltUpTween = LoopTween(Obj("TiltUpPhone", go));
				tutorial.catPawTween = LoopTween(Obj("CatPaw", go));
				tutorial.tapAnimation = Make<UISpriteAnimation>("TapAnimation", go);
				tutorial.tapCrosshairs = Make<UISprite>("TapCrosshairs", go);
				// The tap button sends OnTap to the tutorial object. Only its collider is kept, as
				// tapContinueCol.
				tutorial.tapContinueCol = Button("TutorialTap", go, go, "OnTap").GetComponent<Collider>();
				return tutorial;
			}

			/// <summary>The quiz a killed informant leads to; it waits inactive until InitTpmQuiz.</summary>
			static TPMQuiz BuildQuiz(GameObject go)
			{
				TPMQuiz quiz = go.AddComponent<TPMQuiz>();
				quiz.question = Label("QuizQuestion", go);
				UILabel[] answers = new UILabel[4];
				for (int i = 1; i <= 4; i++)
				{
					// Answer i sends "Answer" plus i to the quiz. The label is added to the button
					// object itself, so answer 3 shows on the Answer3 button.
					answers[i - 1] = Button("Answer" + i, go, go, "Answer" + i).AddComponent<UILabel>();
				}
				quiz.answer1 = answers[0];
				quiz.answer2 = answers[1];
				quiz.answer3 = answers[2];
				quiz.answer4 = answers[3];
				quiz.result = Label("QuizResult", go);
				TextButton("QuizVideo", go, go, "PlayVideo", "Watch the video");
				quiz.continueButton = TextButton("QuizContinue", go, go, "CloseOrContinue", "Continue");
				// The quiz is switched off only after all its children are built.
				go.SetActive(false);
				return quiz;
			}

			// ---- small shapes ----

			static GameObject Panel(string name, GameObject parent)
			{
				GameObject go = Obj(name, parent);
				// A panel is a plain object with a UIPanel on it, and it becomes the parent for
				// the widgets under it.
				go.AddComponent<UIPanel>();
				return go;
			}

			/// <summary>A button with its caption as a child label named name + "Text".</summary>
			static GameObject TextButton(string name, GameObject parent, GameObject target, string function, string text)
			{
				GameObject go = Button(name, parent, target, function);
				// The caption is a child named name plus "Text", so "PlayButton" gets
				// "PlayButtonText".
				Label(name + "Text", go, text);
				return go;
			}

			static void LinkButton(string name, GameObject parent, GameConfig.WEB_LINKS link, string text)
			{
				TextButton(name, parent, null, null, text).AddComponent<WebLink>().link = link;
			}

			static GameObject OptionToggle(string name, GameObject parent, ToggleMusic.ToggleType type, string text)
			{
				// Like link buttons, the toggle has no message target. The ToggleMusic component
				// handles it, with a child sprite named name plus "Off".
				GameObject go = TextButton(name, parent, null, null, text);
				ToggleMusic toggle = go.AddComponent<ToggleMusic>();
				toggle.myType = type;
				toggle.slash = Make<UISprite>(name + "Off", go);
				return go;
			}

			/// <summary>A label that shows an inventory count (ConsumablesWidgetNGUI).</summary>
			static ConsumablesWidgetNGUI CoinsLabel(string name, GameObject parent, InventoryManager.ComsumableType type)
			{
				UILabel label = Label(name, parent);
				// The label shows its own count; the widget is added to it and uses it as
				// countLabel.
				ConsumablesWidgetNGUI widget = label.gameObject.AddComponent<ConsumablesWidgetNGUI>();
				widget.consumableType = type;
				widget.countLabel = label;
				return widget;
			}

			static Camera UiCamera(string name, GameObject parent)
			{
				Camera camera = Make<Camera>(name, parent);
				camera.orthographic = true;
				// A size of 1 gives the UI camera a view 2 world units high, which matches the
				// HUD's 2/720 scale.
				camera.orthographicSize = 1f;
				camera.gameObject.AddComponent<UICamera>();
				return camera;
			}

			static RefillSlider SliderBar(string name, GameObject parent)
			{
				GameObject go = Obj(name, parent);
				// The slider is added before the RefillSlider on the same object.
				go.AddComponent<UISlider>();
				return go.AddComponent<RefillSlider>();
			}

			/// <summary>A looping tutorial animation that runs while its object is shown.</summary>
			static UITweener LoopTween(GameObject go)
			{
				TweenPosition tween = go.AddComponent<TweenPosition>();
				tween.style = UITweener.Style.PingPong;
				// The tween runs back and forth to 30 local units up.
				tween.to = new Vector3(0f, 30f, 0f);
				return tween;
			}
		}
	}
}
