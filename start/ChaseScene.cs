/*
 * Builds the chase scene's gameplay world in code and registers the resources it loads by path.
 * BuildChaseScene runs BuildChaseWorld and then BuildChaseUI. BuildChaseWorld creates the managers
 * in a fixed order: the road, then the truck and camera, then everything that refers to them. It
 * fills each component's fields with child objects, pools and effects, and stores the main
 * components in the chase* statics. The chaseWorlds, chaseWeapons and bearClips tables drive the
 * repeated work: one world's SceneInfo and terrain registrations, one weapon's pool, upgrade entry
 * and store packs, one bear's animation clips. AnimationEventRelay sends messages at a set time
 * within a playing clip.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// The gameplay world of the chase game's scene ChaseScene, and the prefabs and data it loads
	/// from Resources (road tiles, trucks, missions, store products). The UI of the scene is built by
	/// BuildChaseUI (ChaseUI.cs), which links its objects to the chase* fields below.
	///
	/// Fields of world components that point at UI objects, left for the UI builder to set:
	///   MissionManager: LevelLabels, XPBars (empty arrays here; IncreaseXP reads XPBars[0]), banner,
	///     ResetCurrentButton / GetNewButton / ResetAll (optional)
	///   StoreManager (VersusStoreManager): dialog
	/// Everything else in the world reaches the UI through its singletons (Hud.instance, Menu.instance,
	/// WeaponLevelDialog.instance, WeaponSelectDialog.WSDInstance/PSDInstance, PopupCrate.instance,
	/// PowerupActive buttons, IAPPanel.instance, Dialog.Instance).
	/// </summary>
	public static partial class Scenes
	{
		/// <summary>
		/// These statics are assigned by BuildChaseWorld and its helpers. BuildChaseScene runs
		/// those before BuildChaseUI, so the fields are already filled when the UI links to them.
		/// Until BuildChaseScene has run, each of them is null.
		/// </summary>
		internal static GameController chaseGame;
		internal static Truck chaseTruck;
		internal static Camera chaseCamera;
		internal static SaveGame chaseSave;
		internal static SoundManager chaseSound;
		internal static VersusStoreManager chaseStore;
		internal static MissionManager chaseMissions;
		internal static GrenadeManager chaseGrenades;
		internal static GrenadeUpgradeManager chaseUpgrades;
		internal static LaunchBombs chaseLaunch;
		internal static CoinManager chaseCoins;
		internal static RoadTileManager chaseRoad;
		internal static EnemyManager chaseEnemies;
		internal static HatPool chaseHats;
		/// <summary>
		/// Assigned from GoblinShape called with boss true, which adds a BossBear; the cast at that
		/// call relies on this.
		/// </summary>
		internal static BossBear chaseBoss;
		internal static RhinoManager chaseRhinos;
		internal static MalletManagerFix chaseMallets;
		internal static OilBarrel chaseOilBarrel;
		internal static ExplosionManager chaseExplosions;
		internal static ElectricFence chaseFence;
		internal static PowerupManager chasePowerups;

		/// <summary>Worlds: SceneInfo.sceneName, default outfit, allowed outfits, terrains.</summary>
		static readonly string[] chaseWorlds = { "default", "egypt" };

		/// <summary>Weapons and power-ups: type, consumable, pool size.</summary>
		static readonly (GrenadeManager.GrenadeType type, InventoryManager.ComsumableType item, int pool)[] chaseWeapons =
		{
			(GrenadeManager.GrenadeType.Rock, InventoryManager.ComsumableType.None, 3),
			(GrenadeManager.GrenadeType.TNT, InventoryManager.ComsumableType.TNTs, 3),
			(GrenadeManager.GrenadeType.Grenade, InventoryManager.ComsumableType.Grenades, 3),
			(GrenadeManager.GrenadeType.Molotov, InventoryManager.ComsumableType.Molotovs, 2),
			(GrenadeManager.GrenadeType.Bomb, InventoryManager.ComsumableType.Bombs, 2),
			(GrenadeManager.GrenadeType.ClusterSplit, InventoryManager.ComsumableType.None, 4),
			(GrenadeManager.GrenadeType.Wrench, InventoryManager.ComsumableType.Wrenches, 2),
			(GrenadeManager.GrenadeType.Haybale, InventoryManager.ComsumableType.Haybale, 2),
			(GrenadeManager.GrenadeType.FlameBale, InventoryManager.ComsumableType.FlameBale, 2),
			(GrenadeManager.GrenadeType.Darts, InventoryManager.ComsumableType.Darts, 3),
			(GrenadeManager.GrenadeType.NinjaStar, InventoryManager.ComsumableType.NinjaStar, 3),
			(GrenadeManager.GrenadeType.Plunger, InventoryManager.ComsumableType.Plunger, 2),
			(GrenadeManager.GrenadeType.Nuke, InventoryManager.ComsumableType.Nukes, 1),
			(GrenadeManager.GrenadeType.BossNuke, InventoryManager.ComsumableType.BossNuke, 1),
		};

		/// <summary>
		/// World first, UI second. BuildChaseUI links UI objects to the chase* fields, and those
		/// fields are only set once BuildChaseWorld has finished.
		/// </summary>
		static void BuildChaseScene()
		{
			BuildChaseWorld();
			BuildChaseUI();
		}

		// ---- the world ----

		static void BuildChaseWorld()
		{
			// The ObjectBroker object is created ahead of every other world object.
			Obj("ObjectBroker").AddComponent<ObjectBroker>();

			GameObject sound = Obj("SoundManager");
			chaseSound = sound.AddComponent<SoundManager>();
			// The music AudioSource sits on the same object as the SoundManager that plays through
			// it.
			chaseSound.musicSource = sound.AddComponent<AudioSource>();
			chaseSave = Obj("SaveGame").AddComponent<SaveGame>();
			chaseStore = Obj("VersusStoreManager").AddComponent<VersusStoreManager>();
			// Kept in a local because its sceneCameras can only be set once BuildChaseTruck has
			// made the camera, further down.
			QualitySet quality = Obj("QualitySet").AddComponent<QualitySet>();

			// the road comes before the truck: the truck's Start reads the current world from it
			GameObject road = Obj("RoadTileManager");
			chaseRoad = road.AddComponent<RoadTileManager>();
			chaseRoad.skyBackgroundMat = new Material { name = "SkyBackground" };
			// One SceneInfo per entry in chaseWorlds, each a child of the road object. Every path
			// set here has to match a key that RegisterChaseResources registers. For example,
			// world "egypt" gives "Terrain/egypt/Starter" here, and the same key is registered
			// with a Starter tile factory there.
			foreach (string world in chaseWorlds)
			{
				SceneInfo info = Make<SceneInfo>("SceneInfo_" + world, road);
				info.sceneName = world;
				bool egypt = world == "egypt";
				// These two path lists mirror the terrains array in RegisterChaseResources:
				// "default" and "tunnel" for egypt, "default" and "corn" otherwise. Renaming a
				// terrain in one place only would leave a SceneInfo naming a path that nothing is
				// registered under.
				info.pathsToTerrainInfo = egypt
					? new[] { "Terrain/egypt/default", "Terrain/egypt/tunnel" }
					: new[] { "Terrain/default/default", "Terrain/default/corn" };
				info.pathToStarterTile = "Terrain/" + world + "/Starter";
				info.pathToTransitionTile = "Terrain/" + world + "/Transition";
				info.defaultBearOutfit = egypt ? BearOutfits.OutfitName.Mummy : BearOutfits.OutfitName.Default;
				info.allowedOutfits = egypt
					? new[] { BearOutfits.OutfitName.Default, BearOutfits.OutfitName.Mummy, BearOutfits.OutfitName.Pharaoh, BearOutfits.OutfitName.Anubis }
					: new[] { BearOutfits.OutfitName.Default, BearOutfits.OutfitName.Biker, BearOutfits.OutfitName.Pirate, BearOutfits.OutfitName.RoadWarrior, BearOutfits.OutfitName.Clock, BearOutfits.OutfitName.Cowboy };
				// The music folder name has to be one of the folders ("Track1", "Egypt") whose
				// clips RegisterChaseResources registers under "Sounds/Music/".
				info.pathToMusic = egypt ? "Egypt" : "Track1";
			}

			// BuildChaseTruck sets both chaseTruck and chaseCamera. The lines below read them for
			// the road's player, the quality cameras, the game camera, the launcher's mount, the
			// fence and the barrel, so this call must stay ahead of them.
			BuildChaseTruck();
			chaseRoad.playerObject = chaseTruck.gameObject;
			quality.sceneCameras = new[] { chaseCamera };

			GameObject game = Obj("GameController");
			chaseGame = game.AddComponent<GameController>();
			chaseGame.mainGameCamera = chaseCamera;

			// BuildChaseMissions also creates the GrenadeUpgradeManager with its entries. That
			// happens before BuildChaseGrenades builds the pooled weapons.
			BuildChaseMissions();
			BuildChaseGrenades();

			chaseLaunch = Obj("LaunchBombs").AddComponent<LaunchBombs>();
			// The launcher is mounted on the camera's transform, which is a child of the truck, so
			// throws start from a point that moves with the truck.
			chaseLaunch.cameraMount = chaseCamera.transform;
			chaseLaunch.tossSounds = new[] { "Sounds/Game/SndGame_toss1", "Sounds/Game/SndGame_toss2" };

			GameObject coins = Obj("CoinManager");
			chaseCoins = coins.AddComponent<CoinManager>();
			// A fixed set of ten coin objects, Coin0 to Coin9, built up front as children of the
			// CoinManager object. Each is a coin-type GameDropItem with a renderer and a kinematic
			// body, so physics never pushes it.
			for (int i = 0; i < 10; i++)
			{
				GameObject coin = Obj("Coin" + i, coins);
				GameDropItem drop = coin.AddComponent<GameDropItem>();
				drop.key = CoinManager.DropItemType.Coin;
				drop.mainObjRenderer = coin.AddComponent<MeshRenderer>();
				coin.AddComponent<Rigidbody>().isKinematic = true;
				// a trigger, so a flying weapon does not go off on a coin
				coin.AddComponent<SphereCollider>().isTrigger = true;
			}

			GameObject explosions = Obj("ExplosionManager");
			chaseExplosions = explosions.AddComponent<ExplosionManager>();
			// Eleven keys with two objects each make 22 Explosion objects. Each key is the name an
			// explosion is found by, and each object gets its own sound source and "Fire"
			// particles.
			foreach (string key in new[] { "TNT", "Grenade", "Molotov", "Bomb", "Cluster", "ClusterSplit", "Nuke", "BossNuke", "Coins5", "Coins10", "Coins15" })
			{
				for (int i = 0; i < 2; i++)
				{
					GameObject go = Obj("Explosion_" + key + i, explosions);
					Explosion explosion = go.AddComponent<Explosion>();
					explosion.key = key;
					// Coin bursts last one second and blasts last two. For example, "Coins10" gets
					// 1f and "Nuke" gets 2f.
					explosion.duration = key.StartsWith("Coins") ? 1f : 2f;
					explosion.explosionSounds = new[] { "Sounds/Game/SndGame_explosion_close1" };
					go.AddComponent<AudioSource>();
					Particles("Fire", go);
				}
			}

			// Enemies are built after the explosions and before the mallets, fence and barrel,
			// which all hang off the truck.
			BuildChaseEnemies();

			chaseMallets = Obj("MalletManagerFix").AddComponent<MalletManagerFix>();
			// Prefab builds each mallet through MalletShape. GetComponent<Mallet> then fetches the
			// Mallet that MalletShape added, so the manager holds the component rather than the
			// object.
			chaseMallets.smallMalletPrefab = Prefab("MalletSmall", go => MalletShape(go, Mallet.MalletType.Default)).GetComponent<Mallet>();
			chaseMallets.bigMalletPrefab = Prefab("MalletBig", go => MalletShape(go, Mallet.MalletType.Big)).GetComponent<Mallet>();

			// Parented to the truck so the fence travels with it. Its visuals and zap particles
			// are children of the fence object.
			GameObject fence = Obj("ElectricFence", chaseTruck.gameObject);
			chaseFence = fence.AddComponent<ElectricFence>();
			chaseFence.fenceVisuals = Obj("FenceVisuals", fence);
			chaseFence.fenceVisuals.AddComponent<MeshRenderer>();
			chaseFence.zapParticles = Particles("ZapParticles", fence);
			chaseFence.zapSounds = new[] { "Sounds/Game/SndGame_zap1" };

			// The barrel hangs off the truck at -2 on x and 1 up. Road tiles run along +x, so this
			// offset places it toward the start of the road.
			GameObject barrel = Obj("OilBarrel", chaseTruck.gameObject, new Vector3(-2f, 1f, 0f));
			chaseOilBarrel = barrel.AddComponent<OilBarrel>();
			chaseOilBarrel.barrelObject = Obj("Barrel", barrel);
			chaseOilBarrel.barrelRenderer = chaseOilBarrel.barrelObject.AddComponent<MeshRenderer>();
			// The tween lifts the barrel object to (0, 0.5, 0) in half a second. It is left
			// disabled so that it does not play as soon as the scene starts.
			chaseOilBarrel.barrelTween = chaseOilBarrel.barrelObject.AddComponent<TweenPosition>();
			chaseOilBarrel.barrelTween.to = new Vector3(0f, 0.5f, 0f);
			chaseOilBarrel.barrelTween.duration = 0.5f;
			chaseOilBarrel.barrelTween.enabled = false;
			GameObject slick = Obj("OilSlick", barrel);
			slick.AddComponent<OilSlick>();
			// A trigger box 4 wide, 1 high and 8 deep, so it detects whatever crosses the slick
			// without physically blocking it.
			BoxCollider slickBox = slick.AddComponent<BoxCollider>();
			slickBox.isTrigger = true;
			slickBox.size = new Vector3(4f, 1f, 8f);
			chaseOilBarrel.slickCollider = slickBox;
			// Three oil particle children of the barrel; no field refers to them.
			for (int i = 0; i < 3; i++) Particles("Oil" + i, barrel);

			// Set only here; nothing else in the world build touches the power-up manager.
			chasePowerups = Obj("PowerupManager").AddComponent<PowerupManager>();

			// the armoured truck comes from Resources (RhinoManager.Start); the boss lives in the scene
			chaseRhinos = Obj("RhinoManager").AddComponent<RhinoManager>();
			// The boss is a child of the RhinoManager object. GoblinShape with boss true adds a
			// BossBear rather than a plain CoinGoblin, which is why the cast holds.
			GameObject boss = Obj("BossBear", chaseRhinos.gameObject);
			chaseBoss = (BossBear)GoblinShape(boss, true);
		}

		static void BuildChaseTruck()
		{
			GameObject truck = Obj("Truck");
			chaseTruck = truck.AddComponent<Truck>();
			truck.AddComponent<AudioSource>();
			// The bend materials get one fresh material, while ExtraOffsetHill gets an empty
			// array. Here and elsewhere in this file, array fields with nothing to list get empty
			// arrays, so they are never null after building.
			TurningManager turning = truck.AddComponent<TurningManager>();
			turning.BendMaterials = new[] { new Material { name = "RoadBend" } };
			turning.ExtraOffsetHill = new Material[0];
			// Each setting is a Vector2 of two numbers, for example 8 and 12 for ResetInterval;
			// TurningManager decides how it uses the pair.
			turning.ResetInterval = new Vector2(8f, 12f);
			turning.CornerInterval = new Vector2(2f, 4f);
			turning.CornerStrength = new Vector2(0.001f, 0.003f);
			turning.HillHeight = new Vector2(0.001f, 0.002f);

			// The camera is a child of the truck at (8, 6, 0), so it follows the truck with no
			// extra code.
			GameObject cam = Obj("MainCamera", truck, new Vector3(8f, 6f, 0f));
			chaseCamera = cam.AddComponent<Camera>();
			// The shake component sits on the camera object itself, and the truck keeps a
			// reference to trigger it.
			chaseTruck.cameraShake = cam.AddComponent<CameraShake>();
			// TurningManager raises its curve events without a null check: someone must listen
			cam.AddComponent<BendOffsetAdjustment>().objects = new GameObject[0];

			// The spawn point is offset -1 on x and 2 up from the truck; it is the transform the
			// truck exposes for new weapons.
			chaseTruck.grenadeSpawnPoint = Obj("GrenadeSpawnPoint", truck, new Vector3(-1f, 2f, 0f)).transform;
			GameObject tailGate = Obj("TailGate", truck, new Vector3(-1.5f, 1f, 0f));
			chaseTruck.tailGate = tailGate.transform;
			// The tail gate shakes about Z only, by at most 1 unit of rotation and 0.02 of
			// movement.
			SmoothShake3 shake = tailGate.AddComponent<SmoothShake3>();
			shake.axis = new[] { SmoothShake3.AxisToShake.Z };
			shake.maxRotateAmount = 1f;
			shake.maxMoveAmount = 0.02f;
			// Four particle helpers, each a separate child of the truck, fill the truck's death,
			// repair and left and right damage slots.
			chaseTruck.deathExplosion = Particles("DeathExplosion", truck);
			chaseTruck.repairParticles = Particles("RepairParticles", truck);
			chaseTruck.damageParticlesLeft = Particles("DamageLeft", truck);
			chaseTruck.damageParticlesRight = Particles("DamageRight", truck);
			// The skybox renderer is its own child of the truck, so the sky moves along with it.
			chaseTruck.skybox = Make<MeshRenderer>("Skybox", truck);

			// the bears' pursuit grid trails the truck
			Obj("CollabDiffusion", truck).AddComponent<CollabDiffusion>();
		}

		static void BuildChaseMissions()
		{
			// The UI-facing arrays start empty here; the UI builder is left to fill them.
			GameObject missions = Obj("MissionManager");
			chaseMissions = missions.AddComponent<MissionManager>();
			chaseMissions.LevelLabels = new UILabel[0];
			chaseMissions.XPBars = new UISlider[0];
			// Four player levels built with Level(required XP, slot 1, slot 2, slot 3, reward).
			// The first needs 3 XP with three Easy slots and pays 100. The last needs 9 XP with
			// Medium, Medium and Hard and pays 300.
			chaseMissions.PlayerLevels = new[]
			{
				Level(3, Mission.DifficultyType.Easy, Mission.DifficultyType.Easy, Mission.DifficultyType.Easy, 100),
				Level(5, Mission.DifficultyType.Easy, Mission.DifficultyType.Easy, Mission.DifficultyType.Medium, 150),
				Level(7, Mission.DifficultyType.Easy, Mission.DifficultyType.Medium, Mission.DifficultyType.Medium, 200),
				Level(9, Mission.DifficultyType.Medium, Mission.DifficultyType.Medium, Mission.DifficultyType.Hard, 300),
			};
			// weapon kills reach the weapon upgrades through the missions' broadcast
			Obj("GrenadeUpgradeEventForwarder", missions).AddComponent<GrenadeUpgradeEventForwarder>();

			// All GrenadeUpgrade entries are added to this object before the GrenadeUpgradeManager
			// component. New entries belong above the AddComponent of the manager.
			GameObject upgrades = Obj("GrenadeUpgradeManager");
			foreach (var w in chaseWeapons)
			{
				// Weapons without a consumable are skipped, except Rock. Of the fourteen table
				// rows, only ClusterSplit is dropped, leaving thirteen entries here plus the four
				// power-ups below.
				if (w.item == InventoryManager.ComsumableType.None && w.type != GrenadeManager.GrenadeType.Rock)
				{
					continue;
				}
				// Nuke and BossNuke get an entry without levels and the wipe-out description;
				// every other listed weapon levels up with kills.
				bool levels = w.type != GrenadeManager.GrenadeType.Nuke && w.type != GrenadeManager.GrenadeType.BossNuke;
				// The display name is the enum name in capitals, such as "TNT" or "NINJASTAR".
				// Darts and Plunger cost 20 to unlock; every other entry costs 0.
				WeaponUpgrade(upgrades, w.type, w.type.ToString().ToUpper(), levels ? "Throw it at the bears." : "Wipes out every bear on the road.", levels,
					w.type == GrenadeManager.GrenadeType.Darts || w.type == GrenadeManager.GrenadeType.Plunger ? 20 : 0);
			}
			// The power-ups that are not thrown: the selection dialog shows and sells them through
			// their entries, which have no levels.
			WeaponUpgrade(upgrades, GrenadeManager.GrenadeType.RepairKit, "REPAIR KIT", "Mends the truck.", false, 0);
			WeaponUpgrade(upgrades, GrenadeManager.GrenadeType.ElecFence, "ELECTRIC FENCE", "Zaps the bears that touch the truck.", false, 0);
			WeaponUpgrade(upgrades, GrenadeManager.GrenadeType.Mallet, "THOR'S MALLET", "A bigger mallet for the bears on the truck.", false, 0);
			WeaponUpgrade(upgrades, GrenadeManager.GrenadeType.OilBarrel, "OIL BARREL", "Spills oil behind the truck.", false, 0);
			chaseUpgrades = upgrades.AddComponent<GrenadeUpgradeManager>();
		}

		/// <summary>
		/// A weapon's upgrade entry. One without levels costs nothing to upgrade (its upgrade
		/// button stays hidden), as kills never level it.
		/// </summary>
		static void WeaponUpgrade(GameObject upgrades, GrenadeManager.GrenadeType type, string name, string description, bool levels, int unlockPrice)
		{
			// Every call adds one more GrenadeUpgrade to the same shared object, so an entry is
			// told apart by its grenadeType, not by its object.
			GrenadeUpgrade upgrade = upgrades.AddComponent<GrenadeUpgrade>();
			upgrade.grenadeType = type;
			upgrade.grenadeName = name;
			upgrade.grenadeDescription = description;
			upgrade.unlockPrice = unlockPrice;
			upgrade.hasUpgradeLevels = levels;
			// Five level records are set by field name, "Level1" to "Level5". For a levelled Bomb
			// at level 3: 15 kills, 3 extra clusters, 0.15 reload cut, 0.06 crit chance, radius
			// ×1.3, 15 rubies. Its text reads "Level 4". A weapon without levels gets five
			// identical records needing 1 kill, priced 0, with both radius multipliers at 1.
			for (int level = 1; level <= 5; level++)
			{
				Set(upgrade, "Level" + level, levels
					? new GrenadeUpgrade.UpgradeInfo
					{
						killsNeeded = level * 5,
						extraClusters = type == GrenadeManager.GrenadeType.Bomb ? level : 0,
						reduceReloadTimeBy = 0.05f * level,
						critChance = 0.02f * level,
						dialogDescription = "Level " + (level + 1) + ": bigger blast, faster reload",
						radiusMultiplier = 1f + 0.1f * level,
						visualRadiusMultiplier = 1f + 0.1f * level,
						upgradePriceRubies = 5 * level,
						pwrMultiplier = 1f + 0.1f * level,
					}
					: new GrenadeUpgrade.UpgradeInfo { killsNeeded = 1, dialogDescription = "", upgradePriceRubies = 0, radiusMultiplier = 1f, visualRadiusMultiplier = 1f });
			}
		}

		static MissionManager.Level Level(int xp, Mission.DifficultyType s1, Mission.DifficultyType s2, Mission.DifficultyType s3, int reward)
		{
			// Packs the five settings into one MissionManager.Level in the order given: required
			// XP, the three slot difficulties, then the reward.
			return new MissionManager.Level { ReqXP = xp, Slot1 = s1, Slot2 = s2, Slot3 = s3, RewardAmount = reward };
		}

		static void BuildChaseGrenades()
		{
			GameObject grenades = Obj("GrenadeManager");
			chaseGrenades = grenades.AddComponent<GrenadeManager>();
			// The two nuke sound sources are separate children of the manager, alarm first and
			// drop second.
			chaseGrenades.NukeSources = new[] { Audio("NukeAlarm", grenades), Audio("NukeDrop", grenades) };
			foreach (var w in chaseWeapons)
			{
				// Each table row adds pool copies named like "TNT_0". The pool sizes add up to 33
				// weapon objects, from one each for Nuke and BossNuke up to four for ClusterSplit.
				for (int i = 0; i < w.pool; i++)
				{
					GrenadeShape(Obj(w.type + "_" + i, grenades), w.type, w.item);
				}
			}
		}

		/// <summary>A pooled weapon: tagged Grenade, with body, collider, renderer and child effects.</summary>
		static void GrenadeShape(GameObject go, GrenadeManager.GrenadeType type, InventoryManager.ComsumableType item)
		{
			// Every pooled weapon carries the "Grenade" tag, so tag lookups find them all the same
			// way whatever their weapon type.
			go.tag = "Grenade";
			Grenade g = go.AddComponent<Grenade>();
			// The body is kinematic, so physics never moves the weapon on its own.
			go.AddComponent<Rigidbody>().isKinematic = true;
			go.AddComponent<SphereCollider>().radius = 0.3f;
			go.AddComponent<MeshRenderer>();
			go.AddComponent<AudioSource>();
			g.weaponType = type;
			g.consumableType = item;
			g.Trail = Particles("Trail", go);
			g.hitSounds = new[] { "Sounds/Game/SndGame_hit1" };
			// Types without a case here, TNT and Molotov, keep the Grenade component's own
			// defaults for explosion, radius and power.
			switch (type)
			{
				case GrenadeManager.GrenadeType.Rock:
				case GrenadeManager.GrenadeType.Wrench:
				case GrenadeManager.GrenadeType.Haybale:
				case GrenadeManager.GrenadeType.FlameBale:
					g.explodes = false;
					// Of the four non-exploding thrown items, only Rock and Wrench bounce off
					// bikes; Haybale and FlameBale do not.
					g.shouldBounceOfBikes = type == GrenadeManager.GrenadeType.Rock || type == GrenadeManager.GrenadeType.Wrench;
					break;
				case GrenadeManager.GrenadeType.Darts:
				case GrenadeManager.GrenadeType.NinjaStar:
				case GrenadeManager.GrenadeType.Plunger:
					g.explodes = false;
					// Darts, NinjaStar and Plunger neither explode nor bounce; they stick to what
					// they hit.
					g.sticksToTarget = true;
					break;
				case GrenadeManager.GrenadeType.Nuke:
				case GrenadeManager.GrenadeType.BossNuke:
					// Both nukes use radius factor 100 and explode at the full percentage.
					// BossNuke hits twice as hard, at 400 against 200.
					g.radiusFactor = 100f;
					g.radiusPercentExplode = 1f;
					g.defaultPowerFactor = type == GrenadeManager.GrenadeType.BossNuke ? 400f : 200f;
					break;
				case GrenadeManager.GrenadeType.Bomb:
					// The Bomb splits into three clusters by default. Each upgrade level adds its
					// level number on top through extraClusters.
					g.clusterSplits = 3;
					g.radiusFactor = 5f;
					break;
				case GrenadeManager.GrenadeType.ClusterSplit:
					g.radiusFactor = 2.5f;
					g.defaultPowerFactor = 10f;
					break;
				case GrenadeManager.GrenadeType.Grenade:
					g.radiusFactor = 5f;
					g.defaultPowerFactor = 30f;
					break;
			}
			// Only the four lit weapons get a fuse effect and fuse sound.
			if (type == GrenadeManager.GrenadeType.TNT || type == GrenadeManager.GrenadeType.Grenade || type == GrenadeManager.GrenadeType.Bomb || type == GrenadeManager.GrenadeType.Molotov)
			{
				g.fuseParticles = Particles("Fuse", go);
				g.fuseSounds = new[] { "Sounds/Game/SndGame_fuse" };
			}
			if (type == GrenadeManager.GrenadeType.Molotov || type == GrenadeManager.GrenadeType.FlameBale)
			{
				// Molotov and FlameBale both burn what is near; only the Molotov is flagged as
				// napalm.
				go.AddComponent<BurnNearObjects>().isNapalm = type == GrenadeManager.GrenadeType.Molotov;
			}
		}

		static void MalletShape(GameObject go, Mallet.MalletType type)
		{
			Mallet mallet = go.AddComponent<Mallet>();
			mallet.myType = type;
			mallet.myRenderer = go.AddComponent<MeshRenderer>();
			Animation anim = go.AddComponent<Animation>();
			// A single "hit" clip of half a second is the only clip the mallet's Animation
			// carries.
			anim.AddClip(new AnimationClip { name = "hit", length = 0.5f }, "hit");
			mallet.hitParticlesHelper = Particles("HitParticles", go);
		}

		static void BuildChaseEnemies()
		{
			GameObject hats = Obj("HatPool");
			chaseHats = hats.AddComponent<HatPool>();
			// Two hats for every HatType value except None, so adding a value to the enum adds two
			// hats here. Their colliders start disabled.
			foreach (HatPool.HatType type in Enum.GetValues(typeof(HatPool.HatType)))
			{
				if (type == HatPool.HatType.None) continue;
				for (int i = 0; i < 2; i++)
				{
					GameObject hat = Obj("Hat_" + type + i, hats);
					hat.AddComponent<Hat>().myType = type;
					hat.AddComponent<MeshRenderer>();
					hat.AddComponent<Rigidbody>().isKinematic = true;
					hat.AddComponent<BoxCollider>().enabled = false;
				}
			}
			// Two extra riders share the hat pool's object. Each has its own trigger box, body
			// renderer, head locator 0.8 up and the full bear clip set.
			for (int i = 0; i < 2; i++)
			{
				GameObject rider = Obj("ExtraBikeBear" + i, hats);
				EnemyExtraBikeBear extra = rider.AddComponent<EnemyExtraBikeBear>();
				extra.stackOffset = new Vector3(0f, 0.8f, 0f);
				rider.AddComponent<Rigidbody>().isKinematic = true;
				BoxCollider box = rider.AddComponent<BoxCollider>();
				box.isTrigger = true;
				extra.partRenderer = Make<MeshRenderer>("Body", rider);
				extra.bearHeadLocater = Obj("Head", rider, new Vector3(0f, 0.8f, 0f)).transform;
				BearClips(rider.AddComponent<Animation>());
			}

			GameObject enemies = Obj("EnemyManager");
			chaseEnemies = enemies.AddComponent<EnemyManager>();
			// The bear prefab array holds one normal bear. The crate bear is built by the same
			// BearShape with crateBear true and kept in its own field.
			chaseEnemies.bearPrefabs = new[] { Prefab("Bear", go => BearShape(go, false)).GetComponent<Enemy>() };
			chaseEnemies.crateBearPrefab = Prefab("CrateBear", go => BearShape(go, true)).GetComponent<Enemy>();
			chaseEnemies.defaultTeddyTex = new Texture2D { name = "teddy" };
		}

		/// <summary>
		/// Four clips loop: idle, flailing, sleep and the attack clip. All the rest play once.
		/// Lengths are in seconds and are all that the relay and the clip lookups use.
		/// </summary>
		static readonly (string name, float length, bool loop)[] bearClips =
		{
			("idle", 1f, true), ("idle1Edit", 1.5f, false), ("idle2Edit", 1.5f, false), ("idle3Edit", 1.5f, false),
			("idle4Edit", 1.5f, false), ("idle5Edit", 1.5f, false), ("idle6Edit", 1.5f, false), ("enter2Edit", 0.7f, false),
			("damaged", 0.6f, false), ("flailing", 1f, true), ("bear_jumpToTruck", 0.8f, false),
			("bear_deathBellyFlopEdit", 1.2f, false), ("death1", 1f, false), ("death3", 1f, false), ("death4", 1f, false),
			("death5", 1f, false), ("deathPose", 0.5f, false), ("truckHit", 0.5f, false), ("hit1", 0.5f, false),
			("hit2Edit", 0.5f, false), ("hit3", 1f, false), ("hit3_2", 1f, false), ("hit4", 1.5f, false), ("sleep", 1f, true),
			("hitFromLeft", 0.5f, false), ("hitFromRight", 0.5f, false), (AttackClip, 1f, true),
		};

		/// <summary>
		/// This is a const, so using it in bearClips above its declaration is fine. A static
		/// readonly field declared here would still be null when that array's initialiser ran.
		/// </summary>
		const string AttackClip = "bear_attackTruckEdit";

		static void BearClips(Animation anim)
		{
			foreach (var c in bearClips)
			{
				// Each clip is registered under its own name, which later lookups by name depend
				// on.
				anim.AddClip(new AnimationClip { name = c.name, length = c.length }, c.name);
				// Only looping entries get a wrap mode set; the others keep the Animation's
				// default.
				if (c.loop) anim[c.name].wrapMode = WrapMode.Loop;
			}
		}

		/// <summary>
		/// A bear on its vehicle: the Enemy root with its sound sources, the character (body and head
		/// hit boxes tagged Enemy, locators, clips, the attack event) and the vehicle (a trigger hit
		/// box tagged EnemyVehicle). The crate bear's vehicle carries a crate part.
		/// </summary>
		static void BearShape(GameObject go, bool crateBear)
		{
			// The Enemy sits on the root of the bear object, and the character and the vehicle are
			// its children.
			Enemy enemy = go.AddComponent<Enemy>();
			go.AddComponent<AudioSource>();
			enemy.isCrateBear = crateBear;
			enemy.offsetsToBlock = new[] { new Vector2(0f, 1f) };
			enemy.coinSpawn = Obj("CoinSpawn", go, new Vector3(0f, 1.5f, 0f)).transform;
			enemy.shadowMap = Make<MeshRenderer>("Shadow", go);
			// Four separate sound sources, one each for character, bike, fire screams and idle
			// sounds, so none of these sounds cuts off another.
			enemy.enemyCharacterSounds = Audio("CharacterSounds", go);
			enemy.enemyBikeSounds = Audio("BikeSounds", go);
			enemy.fireScreamAudioSource = Audio("FireScreams", go);
			enemy.idleSoundSource = Audio("IdleSounds", go);

			GameObject character = Obj("Character", go, new Vector3(0f, 0.6f, 0f));
			EnemyCharacter body = character.AddComponent<EnemyCharacter>();
			character.AddComponent<Rigidbody>().isKinematic = true;
			BearClips(character.AddComponent<Animation>());
			GameObject torso = Obj("Body", character);
			// Body and head both carry the "Enemy" tag and trigger colliders with EnemyCollider.
			// Only the head's EnemyCollider is marked as the face.
			torso.tag = "Enemy";
			BoxCollider torsoBox = torso.AddComponent<BoxCollider>();
			torsoBox.isTrigger = true;
			torsoBox.size = new Vector3(1f, 1.2f, 1f);
			torso.AddComponent<EnemyCollider>();
			body.partRenderer = torso.AddComponent<MeshRenderer>();
			GameObject head = Obj("Head", character, new Vector3(0f, 0.9f, 0f));
			head.tag = "Enemy";
			enemy.headCollider = head.AddComponent<SphereCollider>();
			enemy.headCollider.isTrigger = true;
			head.AddComponent<EnemyCollider>().isFaceCollider = true;
			body.bearHeadLocater = Obj("HeadLocator", head).transform;
			body.plungerLocator = Obj("PlungerLocator", head).transform;
			body.neckLocator = Obj("NeckLocator", character, new Vector3(0f, 0.6f, 0f)).transform;
			body.leftShoulderLocator = Obj("LeftShoulder", character, new Vector3(0f, 0.5f, -0.4f)).transform;
			body.rightShoulderLocator = Obj("RightShoulder", character, new Vector3(0f, 0.5f, 0.4f)).transform;
			body.leftHandLocator = Obj("LeftHand", character, new Vector3(0.3f, 0.2f, -0.5f)).transform;
			body.rightHandLocator = Obj("RightHand", character, new Vector3(0.3f, 0.2f, 0.5f)).transform;
			// The attack sound handler plays through the same idle source as the Enemy root, not
			// one of its own.
			AttackSoundHandler attack = character.AddComponent<AttackSoundHandler>();
			attack.myEnemyCharacter = body;
			attack.idleAudioSource = enemy.idleSoundSource;
			// While the attack clip plays, which runs one second and loops, the relay sends both
			// messages at 0.5 s into each pass: about once a second during an attack.
			AnimationEventRelay relay = character.AddComponent<AnimationEventRelay>();
			relay.clipName = AttackClip;
			relay.eventTime = 0.5f;
			relay.functionNames = new[] { "OnAttackAnimation", "AttackTruckParticle" };

			GameObject vehicle = Obj("Vehicle", go, new Vector3(0f, 0.3f, 0f));
			EnemyVehicle bike = vehicle.AddComponent<EnemyVehicle>();
			vehicle.AddComponent<Rigidbody>().isKinematic = true;
			vehicle.AddComponent<AudioSource>();
			Animation bikeAnim = vehicle.AddComponent<Animation>();
			bikeAnim.AddClip(new AnimationClip { name = "idle", length = 1f }, "idle");
			bikeAnim["idle"].wrapMode = WrapMode.Loop;
			bikeAnim.AddClip(new AnimationClip { name = "damaged", length = 0.6f }, "damaged");
			// The vehicle's tag and its EnemyCollider isVehicle flag set it apart from the
			// character's "Enemy" hit boxes.
			vehicle.tag = "EnemyVehicle";
			BoxCollider bikeBox = vehicle.AddComponent<BoxCollider>();
			bikeBox.isTrigger = true;
			bikeBox.size = new Vector3(1.6f, 0.6f, 0.8f);
			vehicle.AddComponent<EnemyCollider>().isVehicle = true;
			bike.partRenderer = vehicle.AddComponent<MeshRenderer>();
			bike.Dirt = Particles("Dirt", vehicle);
			// Only the crate bear gets a crate. It is a child of the vehicle, set as the bike's
			// crateAccessory, and has its own EnemyCrate, body, collider, renderer and sound.
			if (crateBear)
			{
				GameObject crate = Obj("Crate", vehicle, new Vector3(-0.6f, 0.6f, 0f));
				bike.crateAccessory = crate.AddComponent<EnemyPart>();
				crate.AddComponent<EnemyCrate>();
				crate.AddComponent<Rigidbody>().isKinematic = true;
				crate.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.6f, 0.6f);
				crate.AddComponent<MeshRenderer>();
				crate.AddComponent<AudioSource>();
			}
		}

		/// <summary>
		/// The armoured truck (a CoinGoblin) or the boss bear (a BossBear, found by "Boss" in its
		/// name): body and hit boxes, the driver's hit box, coin spawn, effects, sound sources and the
		/// exploder its death uses.
		/// </summary>
		static CoinGoblin GoblinShape(GameObject go, bool boss)
		{
			// BossBear is added through a CoinGoblin variable, so it derives from CoinGoblin. The
			// boss-only setup below casts back to reach its extra fields.
			CoinGoblin goblin = boss ? go.AddComponent<BossBear>() : go.AddComponent<CoinGoblin>();
			// The root, TruckMain and Driver all carry the "CoinGoblin" tag, so a hit on any of
			// them is recognised the same way.
			go.tag = "CoinGoblin";
			go.AddComponent<Rigidbody>().isKinematic = true;
			// The boss gets a tall 3×4×3 box and the armoured truck a long 5×2.5×2.5 box.
			go.AddComponent<BoxCollider>().size = boss ? new Vector3(3f, 4f, 3f) : new Vector3(5f, 2.5f, 2.5f);
			go.AddComponent<AudioSource>();
			goblin.truckMain = Obj("TruckMain", go);
			goblin.truckMain.tag = "CoinGoblin";
			goblin.truckMain.AddComponent<MeshRenderer>();
			goblin.truckAnimation = goblin.truckMain.AddComponent<Animation>();
			goblin.truckAnimation.AddClip(new AnimationClip { name = "idle", length = 1f }, "idle");
			goblin.rhinoColliderParent = Obj("RhinoColliders", go);
			GameObject driver = Obj("Driver", goblin.rhinoColliderParent, new Vector3(1f, 1.5f, 0f));
			driver.tag = "CoinGoblin";
			driver.AddComponent<BoxCollider>().isTrigger = true;
			RhinoCollider rhino = driver.AddComponent<RhinoCollider>();
			rhino.isDriver = true;
			// The driver's trigger is the one hit box marked as the driver, and it deflects
			// weapons rather than taking them.
			rhino.shouldDeflectGrenade = true;
			goblin.coinSpawn = Obj("CoinSpawn", go, new Vector3(0f, 2f, 0f)).transform;
			goblin.coinParticles = Particles("CoinParticles", go);
			goblin.blackSmoke = Particles("BlackSmoke", go);
			goblin.DirtParticles = new ParticleHelper[0];
			goblin.HornSource = Audio("Horn", go);
			goblin.ExplodeSource = Audio("Explode", go);
			goblin.SquealSource = Audio("Squeal", go);
			goblin.RhinoDeathSource = Audio("RhinoDeath", go);
			goblin.PiecesAudioSource = Audio("Pieces", go);
			goblin.TruckCrashSource = Audio("TruckCrash", go);
			goblin.rhinoExploders = new ModelExploder[0];
			goblin.bearMaterials = new Material[0];
			goblin.fallOffPieces = new Transform[0];
			// The exploder gets one piece with renderer, collider and kinematic body; the other
			// exploder and fall-off arrays are left empty.
			GameObject exploder = Obj("Exploder", go);
			goblin.truckExploder = exploder.AddComponent<ModelExploder>();
			GameObject piece = Obj("Piece", exploder);
			piece.AddComponent<MeshRenderer>();
			piece.AddComponent<BoxCollider>();
			piece.AddComponent<Rigidbody>().isKinematic = true;
			if (boss)
			{
				BossBear bear = (BossBear)goblin;
				bear.anim = go.AddComponent<Animation>();
				foreach (string clip in new[] { "giant_idleEdit", "giant_idle3", "giant_attack", "giant_hit1", "giant_sidestep", "giant_death" })
				{
					// The boss's six clips are all one second long except the looping
					// "giant_idleEdit", which runs two.
					bear.anim.AddClip(new AnimationClip { name = clip, length = clip == "giant_idleEdit" ? 2f : 1f }, clip);
				}
				bear.anim["giant_idleEdit"].wrapMode = WrapMode.Loop;
				bear.bearRenderer = Make<MeshRenderer>("BossBody", go);
				bear.bearHeadLocator = Obj("HeadLocator", go, new Vector3(0f, 3.5f, 0f)).transform;
				bear.spineTransform = Obj("Spine", go, new Vector3(0f, 2f, 0f)).transform;
				// The boss uses a different hat and texture name for the forest and egypt worlds.
				bear.forestHat = HatPool.HatType.BossForest;
				bear.forestTexture = "teddy_boss";
				bear.egyptHat = HatPool.HatType.Pharaoh;
				bear.egyptTexture = "teddy_bossEgypt";
			}
			return goblin;
		}

		// ---- small shapes ----

		static ParticleHelper Particles(string name, GameObject parent)
		{
			// A named child holding a ParticleHelper, used for every effect slot in this file.
			return Make<ParticleHelper>(name, parent);
		}

		static AudioSource Audio(string name, GameObject parent)
		{
			// A named child holding an AudioSource, so each sound slot has its own source.
			return Make<AudioSource>(name, parent);
		}

		// ---- resources: worlds, trucks, missions, store ----

		static void RegisterChaseResources()
		{
			foreach (string world in chaseWorlds)
			{
				// w and t are copied per iteration and captured by the factory lambdas, so each
				// registered factory keeps its own world and terrain names.
				string w = world;
				bool egypt = w == "egypt";
				string[] terrains = egypt ? new[] { "default", "tunnel" } : new[] { "default", "corn" };
				foreach (string terrain in terrains)
				{
					string t = terrain;
					// Each world's terrains are registered by path. For example
					// "Terrain/egypt/tunnel" maps to a prefab "Terrain_egypt_tunnel" built by
					// TerrainShape.
					Resource("Terrain/" + w + "/" + t, () => Prefab("Terrain_" + w + "_" + t, go => TerrainShape(go, w, t)));
				}
				// The starter tile is 100 long from x = -60, so it spans -60 to 40. The transition
				// tile is 50 long from 0. Both use RoadCollider.DEFAULT as their terrain name.
				Resource("Terrain/" + w + "/Starter", () => Prefab("Starter_" + w, go => TileShape(go, RoadCollider.DEFAULT, 100f, -60f)));
				Resource("Terrain/" + w + "/Transition", () => Prefab("Transition_" + w, go => TileShape(go, RoadCollider.DEFAULT, 50f, 0f)));
				Resource("TruckPrefabs/truck_" + w, () => Prefab("truck_" + w, go =>
				{
					go.AddComponent<Animation>();
					go.AddComponent<TruckModelPrefab>().truckRenderer = Make<MeshRenderer>("TruckBody", go);
				}));
				// The armoured truck prefab of each world is GoblinShape with boss false, a plain
				// CoinGoblin.
				Resource("ArmoredTruckPrefabs/CoinGoblinRhinoTruck_" + w, () => Prefab("CoinGoblinRhinoTruck_" + w, go => GoblinShape(go, false)));
			}
			// Each world's music (SceneInfo.pathToMusic): SoundManager loads the clips without a type,
			// which finds no art placeholder, so the clips are registered (blank, as art stands in).
			foreach (string folder in new[] { "Track1", "Egypt" })
			{
				// Five clips in each of two folders, ten in all. The loop clips are 60 seconds
				// long and intro and outro clips 3.
				foreach (string clip in new[] { "intro", "loop", "loop2", "outro", "outro2" })
				{
					string path = "Sounds/Music/" + folder + "/" + clip;
					float length = clip.StartsWith("loop") ? 60f : 3f;
					Resource(path, () => EngineHost.BuildAsset(() => new AudioClip { name = clip, length = length }));
				}
			}
			// One holder prefab carries every mission as a child object, built by
			// BuildMissionHolder.
			Resource("Missions/MissionHolder", () => Prefab("MissionHolder", BuildMissionHolder));
			RegisterChaseProducts();
		}

		/// <summary>A terrain: its TerrainInfo and pool of tiles, with one intersection tile.</summary>
		static void TerrainShape(GameObject go, string world, string terrain)
		{
			TerrainInfo info = go.AddComponent<TerrainInfo>();
			info.terrainName = terrain;
			info.bgTexturePath = "BG/bg_" + world + "_" + terrain;
			// A tunnel allows no spawn origin and side bending only; the other terrains allow both
			// origins and all bending.
			info.possibleSpawnOrigin = terrain == "tunnel" ? TerrainInfo.SpawnOrigin.NONE : TerrainInfo.SpawnOrigin.BOTH;
			info.allowedBending = terrain == "tunnel" ? TerrainInfo.AllowedBending.SIDE_ONLY : TerrainInfo.AllowedBending.ALL;
			// Nine pooled 50-long tiles plus one intersection make ten entries in tilesToAdd for
			// each terrain.
			for (int i = 0; i < 9; i++)
			{
				info.tilesToAdd.Add(Prefab("Tile_" + terrain + i, tile => TileShape(tile, terrain, 50f, 0f)).GetComponent<RoadCollider>());
			}
			RoadCollider intersection = Prefab("Intersection_" + terrain, tile => TileShape(tile, terrain, 50f, 0f)).GetComponent<RoadCollider>();
			// This overrides the isPooled value TileShape gave it, since an intersection's name
			// has neither "Starter" nor "Transition" and so came out pooled.
			intersection.isPooled = false;
			intersection.isIntersection = true;
			info.tilesToAdd.Add(intersection);
		}

		/// <summary>A straight piece of road along +x with its ground collider.</summary>
		static void TileShape(GameObject go, string terrain, float length, float startX)
		{
			RoadCollider tile = go.AddComponent<RoadCollider>();
			tile.terrainName = terrain;
			tile.startPoint = Obj("StartPoint", go, new Vector3(startX, 0f, 0f));
			// Start and end points mark the ends along x. With length 50 and startX 0 they sit at
			// (0,0,0) and (50,0,0).
			tile.endPoint = Obj("EndPoint", go, new Vector3(startX + length, 0f, 0f));
			// The flags come from the object's name, so a tile counts as a starter only if its
			// name contains "Starter". A tile named "Tile_corn3" gets neither flag and is pooled.
			tile.isStarterTile = go.name.Contains("Starter");
			tile.isTransition = go.name.Contains("Transition");
			tile.isPooled = !tile.isStarterTile && !tile.isTransition;
			GameObject ground = Obj("Ground", go);
			ground.tag = "Ground";
			BoxCollider box = ground.AddComponent<BoxCollider>();
			// The box's centre is half a unit down and 1 high, so its top lies at y = 0. For the
			// starter tile the centre x is -60 + 50 = -10, so the box spans -60 to 40, 40 wide in
			// z.
			box.center = new Vector3(startX + length / 2f, -0.5f, 0f);
			box.size = new Vector3(length, 1f, 40f);
			// Each tile's ground gets its own new material named after its terrain, such as
			// "Road_corn".
			ground.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Road_" + terrain };
		}

		static void BuildMissionHolder(GameObject holder)
		{
			// Thirteen missions, each a child named by its key. Missions of the same class are
			// told apart by the Target their setup callback sets.
			AddMission(holder, "Score25SingleEasy", "Score 25 points in one game", Mission.DifficultyType.Easy, 25, typeof(ScoredMission));
			AddMission(holder, "HitBear10EasySingle", "Take out 10 bears in one game", Mission.DifficultyType.Easy, 10, typeof(DestroyedMission), m => ((DestroyedMission)m).Target = DestroyedMission.EnemyType.Bear);
			AddMission(holder, "FinishedGames1EasySingle", "Finish a game", Mission.DifficultyType.Easy, 1, typeof(FinishedGamesMission));
			AddMission(holder, "DestroyTruck1EasySingle", "Destroy the armored truck", Mission.DifficultyType.Medium, 1, typeof(DestroyedMission), m => ((DestroyedMission)m).Target = DestroyedMission.EnemyType.Rhino);
			AddMission(holder, "UseNuke", "Use a nuke", Mission.DifficultyType.Medium, 1, typeof(ItemUsedMission), m => ((ItemUsedMission)m).Target = GrenadeManager.GrenadeType.Nuke);
			// The crate mission is the only one switched to Lifetime, set in the same callback as
			// its target.
			AddMission(holder, "HitCrate1EasyLifetime", "Blow up a crate", Mission.DifficultyType.Easy, 1, typeof(DestroyedMission), m => { ((DestroyedMission)m).Target = DestroyedMission.EnemyType.Crate; m.Lifetime = true; });
			AddMission(holder, "UseTNT", "Throw 10 TNT", Mission.DifficultyType.Easy, 10, typeof(ItemUsedMission), m => ((ItemUsedMission)m).Target = GrenadeManager.GrenadeType.TNT);
			AddMission(holder, "CollectCoins100EasySingle", "Collect 100 coins in one game", Mission.DifficultyType.Easy, 100, typeof(CollectedMission));
			AddMission(holder, "CriticalHit1EasySingle", "Land a critical hit", Mission.DifficultyType.Easy, 1, typeof(CriticallyHitMissions));
			AddMission(holder, "Travel500Medium", "Travel 500 meters in one game", Mission.DifficultyType.Medium, 500, typeof(TravelledMission));
			AddMission(holder, "Score1000Hard", "Score 1000 points in one game", Mission.DifficultyType.Hard, 1000, typeof(ScoredMission));
			AddMission(holder, "KillBoss1Hard", "Defeat the boss bear", Mission.DifficultyType.Hard, 1, typeof(DestroyedMission), m => ((DestroyedMission)m).Target = DestroyedMission.EnemyType.Boss);
			AddMission(holder, "TNTKills20Hard", "Take out 20 bears with TNT", Mission.DifficultyType.Hard, 20, typeof(DestroyedWithMission), m => ((DestroyedWithMission)m).Target = GrenadeManager.GrenadeType.TNT);
		}

		static void AddMission(GameObject holder, string key, string description, Mission.DifficultyType difficulty, int goal, Type type, Action<Mission> setup = null)
		{
			// type must be a Mission subclass for the cast to hold. The setup callback runs after
			// the shared fields are set, so it can change them.
			Mission m = (Mission)Obj(key, holder).AddComponent(type);
			m.Description = description;
			m.Difficulty = difficulty;
			m.GoalAmount = goal;
			if (setup != null) setup(m);
		}

		/// <summary>
		/// The chase store: three ammo packs for each weapon and power-up (BuyWeaponPanel shows three),
		/// in-app coins and rubies, the double-coins and starter offers, the second world, no-ads, and
		/// one bundle.
		/// </summary>
		static void RegisterChaseProducts()
		{
			// Pack sizes for the three tiers of most weapons.
			int[] packs = { 5, 15, 40 };
			foreach (var w in chaseWeapons)
			{
				// Weapons without a consumable, Rock and ClusterSplit, have no packs; the other
				// twelve get three each, 36 products.
				if (w.item == InventoryManager.ComsumableType.None) continue;
				// Only BossNuke packs are paid in rubies (Bucks); all others cost coins.
				bool rubies = w.type == GrenadeManager.GrenadeType.BossNuke;
				for (int tier = 0; tier < 3; tier++)
				{
					// Nuke and BossNuke packs hold 1, 2 and 3. TNT packs are five times the usual
					// size, 25, 75 and 200. The others hold 5, 15 and 40.
					int count = w.type == GrenadeManager.GrenadeType.Nuke || w.type == GrenadeManager.GrenadeType.BossNuke || w.type == GrenadeManager.GrenadeType.RepairKit ? tier + 1 : packs[tier] * (w.type == GrenadeManager.GrenadeType.TNT ? 5 : 1);
					// Base price ×1, ×2 and ×4 by tier. Coin packs cost 100, 200 and 400, and
					// BossNuke packs 5, 10 and 20 rubies.
					int price = (rubies ? 5 : 100) * (tier == 0 ? 1 : tier == 1 ? 2 : 4);
					// Keys run like "TNT1" to "TNT3", and names like "TNT x25".
					Product(w.type + "" + (tier + 1), w.type + " x" + count, price, tier, StoreManager.CategoryType.Weapons, null,
						rubies ? InventoryManager.ComsumableType.Bucks : InventoryManager.ComsumableType.Coins, w.item, count);
				}
			}
			foreach (var p in new[] { (InventoryManager.ComsumableType.RepairKits, "RepairKit"), (InventoryManager.ComsumableType.ElecFence, "ElecFence"), (InventoryManager.ComsumableType.Mallets, "Mallet"), (InventoryManager.ComsumableType.OilBarrel, "OilBarrel") })
			{
				for (int tier = 0; tier < 3; tier++)
				{
					// The four power-ups come in packs of 2, 4 and 6 for 150, 300 and 450 coins,
					// keyed like "RepairKit1".
					Product(p.Item2 + (tier + 1), p.Item2 + " x" + (tier + 1) * 2, 150 * (tier + 1), tier, StoreManager.CategoryType.Weapons, null,
						InventoryManager.ComsumableType.Coins, p.Item1, (tier + 1) * 2);
				}
			}
			int[] coinPacks = { 1000, 5000, 15000 };
			int[] rubyPacks = { 10, 50, 150 };
			for (int i = 0; i < 3; i++)
			{
				// Price 0 with a Google product id, so StoreFields marks these as real-money items
				// and builds a dollar string from the order. Tier 0 shows "$0.99", tier 1 "$2.99"
				// and tier 2 "$4.99".
				Product("CoinsIAP" + (i + 1), coinPacks[i] + " Coins", 0, i, StoreManager.CategoryType.InAppCurrency, "Coins",
					InventoryManager.ComsumableType.Coins, InventoryManager.ComsumableType.Coins, coinPacks[i], "coins_" + (i + 1));
				Product("RubiesIAP" + (i + 1), rubyPacks[i] + " Rubies", 0, i, StoreManager.CategoryType.InAppCurrency, "Rubies",
					InventoryManager.ComsumableType.Coins, InventoryManager.ComsumableType.Bucks, rubyPacks[i], "rubies_" + (i + 1));
			}
			Product("DoubleCoinsIAP", "Double Coins", 0, 0, StoreManager.CategoryType.InAppCurrency, "DoubleCoins",
				InventoryManager.ComsumableType.Coins, InventoryManager.ComsumableType.None, 0, "double_coins");
			// Earn Coins has no Google id, so it counts as in-game currency, and its price string
			// is simply "0".
			Product("EarnCoinsIAP", "Earn Coins", 0, 1, StoreManager.CategoryType.InAppCurrency, "DoubleCoins",
				InventoryManager.ComsumableType.Coins, InventoryManager.ComsumableType.None, 0, null);
			// The starter pack is the one product here with a second item: 5000 coins plus 20
			// rubies.
			Product("CoinsIAPStarter2", "Starter Pack", 0, 0, StoreManager.CategoryType.InAppCurrency, "StarterEgypt",
				InventoryManager.ComsumableType.Coins, InventoryManager.ComsumableType.Coins, 5000, "starter_pack", InventoryManager.ComsumableType.Bucks, 20);
			// The second world is sold as 10 rubies under the "StarterEgypt" sub-category, shown
			// at "$2.99" from order 1.
			Product("EgyptIAPStarter", "Egypt World", 0, 1, StoreManager.CategoryType.InAppCurrency, "StarterEgypt",
				InventoryManager.ComsumableType.Coins, InventoryManager.ComsumableType.Bucks, 10, "egypt_starter");
			Resource("Products/NoAds", () => Prefab("NoAds", go =>
			{
				StoreItem item = go.AddComponent<StoreItem>();
				// No Ads uses order 10, so its price string works out to 0.99 + 20 = "$20.99".
				StoreFields(item, "NoAds", "No Ads", 0, 10, StoreManager.CategoryType.InAppCurrency, "NoAds", InventoryManager.ComsumableType.Coins, "no_ads");
				item.isNoAds = true;
			}));
			// truck paint jobs: the one equipable kind of item, equipped through the inventory
			foreach (var paint in new[] { ("TruckClassic", "Classic Truck", 0, true), ("TruckArmored", "Armored Truck", 500, false) })
			{
				// The classic truck is free, order 0 and the default; the armoured truck costs 500
				// coins at order 1. With no Google id both show their coin price.
				Resource("Products/" + paint.Item1, () => Prefab(paint.Item1, go =>
				{
					EquipableItem item = go.AddComponent<EquipableItem>();
					StoreFields(item, paint.Item1, paint.Item2, paint.Item3, paint.Item4 ? 0 : 1, StoreManager.CategoryType.InGameCurrency, "Trucks", InventoryManager.ComsumableType.Coins, null);
					item.myEquipType = StoreManager.EquipType.Mount;
					item.isDefault = paint.Item4;
				}));
			}
			Resource("ProductBundles/WeaponBundle", () => Prefab("WeaponBundle", go =>
			{
				ProductBundle bundle = go.AddComponent<ProductBundle>();
				StoreFields(bundle, "WeaponBundle", "Weapon Bundle", 0, 20, StoreManager.CategoryType.InAppCurrency, "Bundles", InventoryManager.ComsumableType.Coins, "weapon_bundle");
				// The bundle awards 2000 coins and 5 rubies and no products. Order 20 gives a
				// price string of "$40.99".
				bundle.softCurrencyAmount = 2000;
				bundle.premiumCurrencyAmount = 5;
				bundle.productAwards = new StoreItem[0];
				bundle.productCounts = new int[0];
			}));
		}

		static void Product(string key, string name, int price, int order, StoreManager.CategoryType category, string subCategory,
			InventoryManager.ComsumableType currency, InventoryManager.ComsumableType item, int count, string googleId = null,
			InventoryManager.ComsumableType item2 = InventoryManager.ComsumableType.None, int count2 = 0)
		{
			// Every consumable product is registered at "Products/" plus its key, with a
			// ConsumableItem prefab of the same name.
			Resource("Products/" + key, () => Prefab(key, go =>
			{
				ConsumableItem ci = go.AddComponent<ConsumableItem>();
				StoreFields(ci, key, name, price, order, category, subCategory, currency, googleId);
				ci.isConsumable = true;
				ci.consumableType = item;
				ci.numberOfConsumables = count;
				ci.consumableType2 = item2;
				ci.numberOfConsumables2 = count2;
			}));
		}

		/// <summary>
		/// Fills the fields every store item shares. The description repeats the display name.
		/// </summary>
		static void StoreFields(StoreItem item, string key, string name, int price, float order, StoreManager.CategoryType category, string subCategory,
			InventoryManager.ComsumableType currency, string googleId)
		{
			item.productKey = key;
			item.productName = name;
			item.productDesc = name;
			item.regularPrice = price;
			item.displayOrder = order;
			item.myCategory = category;
			item.subCategory = subCategory;
			item.currencyUsed = currency;
			item.googleProductId = googleId;
			// An item counts as in-game currency exactly when it has no Google product id.
			item.usesInGameCurrency = googleId == null;
			// The invariant culture keeps a '.' as the decimal mark whatever the device's locale.
			// Order 1 gives 0.99 + 2 = "$2.99".
			item.priceString = googleId == null ? price.ToString() : "$" + (0.99 + order * 2).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
		}
	}

	/// <summary>
	/// Host side of Unity's AnimationEvent (the engine stand-in plays no events): while the named
	/// clip plays on this object's Animation, sends each function once per pass of the clip at the
	/// event's time. On the bear character it delivers the attack on the truck.
	/// </summary>
	public class AnimationEventRelay : MonoBehaviour
	{
		/// <summary>
		/// clipName picks the clip to watch, eventTime is seconds into each pass, and functionNames
		/// are the messages sent at that point.
		/// </summary>
		public string clipName;
		public float eventTime;
		public string[] functionNames;

		Animation anim;
		/// <summary>
		/// -1 means no pass has fired yet, so the first time the event point is passed counts as
		/// pass 0.
		/// </summary>
		int lastPass = -1;
		float lastTime;

		void Awake()
		{
			// Cached once. Without an Animation on this object the lookup below gives null every
			// frame and nothing is sent.
			anim = GetComponent<Animation>();
		}

		void LateUpdate()
		{
			AnimationState state = anim != null ? anim[clipName] : null;
			// When the clip is missing, not playing, or zero in length, the count resets and
			// nothing is sent; the length check also keeps the division below from dividing by
			// zero.
			if (state == null || !anim.IsPlaying(clipName) || state.length <= 0f)
			{
				lastPass = -1;
				return;
			}
			// a replay starts the count again
			if (state.time < lastTime) lastPass = -1;
			// Kept so the next frame can spot time going backwards, which means the clip was
			// restarted.
			lastTime = state.time;
			// the number of times the event point has been passed since the clip started
			int pass = Mathf.FloorToInt((state.time - eventTime) / state.length);
			// Before the event time the pass is pinned at -1. With length 1 and eventTime 0.5:
			// time 0.3 gives -1, time 0.6 gives 0, time 1.4 still 0, and time 1.55 gives 1.
			if (state.time < eventTime) pass = -1;
			// Only a pass number above the last one sends the messages. If a long frame skips two
			// passes at once, the messages go out a single time.
			if (pass > lastPass)
			{
				lastPass = pass;
				foreach (string function in functionNames)
				{
					// SendMessage reaches every component on this object. DontRequireReceiver
					// keeps a function that nothing here implements from raising an error.
					SendMessage(function, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
}
