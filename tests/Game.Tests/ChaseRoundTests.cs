/*
 * Drives the chase game through Host commands (wait, tap, click, pause, resume) and checks what a
 * round leaves behind: singletons, KeychainPrefs keys, logged events and the text of
 * Host.Screen(). Most tests begin with StartRound, which boots the game, taps past the opening
 * screen and presses Play. QuietRoad then clears the bears, so SpawnBear and Blast can set up one
 * exact situation. SpawnBear takes an inactive pooled Enemy rather than creating one, and Blast
 * sets off the next pooled grenade in place, so both rely on the pools the scene already holds.
 * WaitUntil polls a condition in half-second waits for events whose timing varies from run to run.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The chase round (ChaseScene world): a round from Play to game over, first-run grants and the
	/// store, weapon level-ups, the mallet, crates, the boss bear and the armoured truck, and the rules
	/// they rest on.
	/// </summary>
	public class ChaseRoundTests
	{
		/// <summary>
		/// Each wait gives the scene time to load or animate before the next input. keepSaves is
		/// passed to Host.Start unchanged.
		/// </summary>
		static void StartRound(bool keepSaves = false)
		{
			Host.Start(keepSaves: keepSaves);
			Host.Do("wait 2");
			Host.Do("tap");
			Host.Do("wait 2");
			Host.Do("click PlayButton");
			Host.Do("wait 2");
		}

		/// <summary>
		/// Checks done before each half-second wait and once more after the loop, so a condition
		/// met during the last wait still counts. For seconds 2 it checks at 0, 0.5, 1 and 1.5 and
		/// after the fourth wait; for seconds 0 it checks once without waiting. It returns false
		/// rather than throwing, so callers can give Assert.True their own message.
		/// </summary>
		static bool WaitUntil(Func<bool> done, float seconds)
		{
			for (float t = 0f; t < seconds; t += 0.5f)
			{
				if (done()) return true;
				Host.Do("wait 0.5");
			}
			return done();
		}

		static int Count(InventoryManager.ComsumableType type)
		{
			return InventoryManager.GetConsumableCount(type);
		}

		/// <summary>Clears the road of bears and pauses spawning, as game over does.</summary>
		static void QuietRoad()
		{
			// Tests call this after StartRound, so the only bears on the road are the ones they
			// spawn themselves.
			EnemyManager.instance.ResetEnemies();
		}

		/// <summary>A pooled bear driven onto the road behind the truck.</summary>
		static Enemy SpawnBear(bool crateBear, float behind, float z)
		{
			// First throws if the pool has no inactive bear of the wanted kind; crate bears and
			// plain bears are told apart by isCrateBear.
			Enemy e = UnityEngine.Object.FindObjectsOfType<Enemy>().First(b => !b.isActive && b.isCrateBear == crateBear);
			Vector3 truck = Truck.instance.transform.position;
			// The start point is at y 0, with x measured back from the truck: with the truck at x
			// 100 and behind 15, the bear starts at x 85.
			e.Spawn(new Vector3(truck.x - behind, 0f, z), new EnemyManager.SpawnLocInfo { startSide = 0, targetZ = z }, true, true);
			return e;
		}

		/// <summary>A weapon of that type from the pool going off at pos, as a thrown one does on landing.</summary>
		static void Blast(Vector3 pos, GrenadeManager.GrenadeType type = GrenadeManager.GrenadeType.TNT)
		{
			// PrepNextGrenade takes the next grenade of that type from GrenadeManager. Moving it
			// and calling Explode skips the throw, so the blast centre is exactly pos.
			Grenade g = GrenadeManager.instance.PrepNextGrenade(type);
			g.transform.position = pos;
			g.Explode();
		}

		static void Swipe()
		{
			// A vertical swipe at x 640 from y 100 to y 400, which the round takes as a throw; the
			// wait after it gives the weapon time to leave the hand.
			EngineHost.Swipe(new Vector2(640f, 100f), new Vector2(640f, 400f), 6);
			Host.Do("wait 0.5");
		}

		[Fact]
		public void RoundFromPlayToGameOverThrowsScoresAndSavesBestScore()
		{
			StartRound();
			Assert.True(Menu.instance.isInGame);
			// a pause earlier in the round leaves the game-over panel whole
			Host.Do("click PauseButton");
			Host.Do("click ResumeButton");
			Host.Do("wait 1");
			// the distance scored keeps up with the truck
			int distance = GameController.instance.distance;
			float x = Truck.instance.transform.position.x;
			Host.Do("wait 2");
			// The distance score must grow at least as much as the truck's x does, less 3 units of
			// slack.
			Assert.True(GameController.instance.distance - distance >= Truck.instance.transform.position.x - x - 3f);
			// The swipe is only tried once a bear is active, allowing up to 10 seconds.
			Assert.True(WaitUntil(() => UnityEngine.Object.FindObjectsOfType<Enemy>().Any(e => e.isActive), 10f), "no bears came");
			Swipe();
			// The first-run grant is 100 TNT, so one throw leaves 99, both in the inventory and on
			// the label.
			Assert.Equal(99, Count(InventoryManager.ComsumableType.TNTs));
			Assert.Contains("[WeaponsLeftLabel] 99", Host.Screen());

			// bears board the truck and wear it down; game over comes through PlayerDied
			Assert.True(WaitUntil(() => GameController.instance.isGameOverState, 90f), "the truck never died");
			// The -1 default makes a missing key fail the check below.
			int best = KeychainPrefs.GetInt("scoreBestEverPoints", -1);
			Assert.True(best > 0);
			string screen = Host.Screen();
			Assert.Contains("PauseMenuRoot", screen);
			// The red colour code goes with a new best; GameOverKeepsAHigherBestScore checks the
			// yellow one that shows when the old best stands.
			Assert.Contains("BEST SCORE  [FF0000]" + best, screen);
			Assert.Contains("[MenuScoreLabel] " + best, screen);
			Assert.Equal(1, LifetimeStatsTracker.instance.GetGamesPlayed() - 1);
			Assert.Equal(0, KeychainPrefs.GetInt("svUse", 0));
		}

		[Fact]
		public void RoundTimeReportedAtGameOverKeepsThePlayBeforeTheAppWentToTheBackground()
		{
			StartRound();
			QuietRoad();
			// 31 seconds of play puts the round in the 31-60 bucket; the pause and resume that
			// follow must not lose that time.
			Host.Do("wait 31");
			Host.Do("pause");
			Host.Do("resume");
			Host.Do("wait 1");
			// Damage far beyond the truck's health ends the round without waiting for bears.
			Truck.instance.TakeDamage(100000);
			Assert.True(WaitUntil(() => GameController.instance.isGameOverState, 5f), "the truck never died");
			// Reads the Time parameter of the last GamePlayed event that the analytics class
			// logged.
			Assert.Equal("31-60", FlurryAndroid.loggedEvents.Last(e => e.name == "GamePlayed").parameters["Time"]);
		}

		[Fact]
		public void GameOverKeepsAHigherBestScore()
		{
			// The first start only creates a save, so a best of 1000 can be written into it; the
			// second start keeps it. Nothing clears the bears here, so they wear the truck down
			// within 90 seconds, and the round scores below 1000.
			Host.Start();
			KeychainPrefs.SetInt("scoreBestEverPoints", 1000);
			KeychainPrefs.Save();
			Host.Start(keepSaves: true);
			Host.Do("wait 2");
			Host.Do("tap");
			Host.Do("wait 2");
			Host.Do("click PlayButton");
			Assert.True(WaitUntil(() => GameController.instance.isGameOverState, 90f), "the truck never died");
			Assert.Equal(1000, KeychainPrefs.GetInt("scoreBestEverPoints", -1));
			Assert.Contains("BEST SCORE  [FFEE00]1000", Host.Screen());
		}

		[Theory]
		[InlineData("Adreno 220", true)]
		[InlineData("Adreno 320", false)]
		public void AGpuOnTheBlacklistGetsTheLowEndPaths(string gpu, bool lowEnd)
		{
			// Set before Host.Start, so the quality check at launch reads it.
			SystemInfo.graphicsDeviceName = gpu;
			try
			{
				Host.Start();
				Host.Do("wait 1");
				Assert.Equal(lowEnd ? QualitySet.QualityLevel.LOW : QualitySet.QualityLevel.HIGH, QualitySet.currentQuality);
				// The low-end path also lengthens the physics step from 0.02 to 0.03 seconds.
				Assert.Equal(lowEnd ? 0.03f : 0.02f, Time.fixedDeltaTime);
			}
			finally
			{
				// Restored in finally, so a failed assertion does not leave this name for the
				// tests that follow.
				SystemInfo.graphicsDeviceName = "StandIn GPU";
			}
		}

		[Fact]
		public void ThrownWeaponReloadsForTheNextSwipe()
		{
			StartRound();
			Swipe();
			Host.Do("wait 2");
			Swipe();
			// LaunchBombs.ReloadGrenade starts with StopCoroutine("ReloadGrenade"); in Unity that stops
			// only other copies, so the reload runs and the next swipe throws
			Assert.True(LaunchBombs.instance.currentGrenade != null || Count(InventoryManager.ComsumableType.TNTs) == 98, "no weapon was reloaded after the first throw");
			Assert.Equal(98, Count(InventoryManager.ComsumableType.TNTs));
		}

		[Fact]
		public void FirstRunGrantsAndStorePurchasesReachTheInventory()
		{
			Host.Start();
			Host.Do("wait 2");
			Host.Do("tap");
			// Six seconds is enough for the first-run grants: 100 TNT, 1 Focusin and 250 coins.
			Host.Do("wait 6");
			Assert.Equal(100, Count(InventoryManager.ComsumableType.TNTs));
			Assert.Equal(1, Count(InventoryManager.ComsumableType.Focusin));
			Assert.Equal(250, Count(InventoryManager.ComsumableType.Coins));

			StoreManager store = StoreManager.instance;
			// Going by the counts before and after, TNT1 costs 100 coins and adds 25 TNT.
			store.purchaseItem(store.GetProduct("TNT1"), InventoryManager.PurchaseType.InGameCurrency);
			Assert.Equal(125, Count(InventoryManager.ComsumableType.TNTs));
			Assert.Equal(150, Count(InventoryManager.ComsumableType.Coins));
			InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Bombs, 5, InventoryManager.TransactionType.Earned);
			Assert.Equal(5, Count(InventoryManager.ComsumableType.Bombs));

			StoreItem classic = store.GetProduct("TruckClassic");
			StoreItem armored = store.GetProduct("TruckArmored");
			Assert.True(InventoryManager.instance.IsEquipped(classic));
			// 250 - 100 + 400 = 550 coins; the armoured truck costs 500 of them, which leaves 50.
			InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Coins, 400, InventoryManager.TransactionType.Earned);
			store.purchaseAndEquipItem(armored, InventoryManager.PurchaseType.InGameCurrency);
			Assert.True(InventoryManager.instance.IsEquipped(armored));
			// Equipping the armoured truck unequips the classic one, and the choice is saved under
			// EQUIPPED.Mount.
			Assert.False(InventoryManager.instance.IsEquipped(classic));
			Assert.Equal("TruckArmored", KeychainPrefs.GetString("EQUIPPED.Mount"));
			Assert.Equal(50, Count(InventoryManager.ComsumableType.Coins));

			// the app goes to the background and is started again: nothing is granted again
			Host.Do("pause");
			// The second start with saves kept must find the first-run grants already given: TNT
			// stays at 125 and coins at 50, not 225 and 300.
			Host.Start(keepSaves: true);
			Host.Do("wait 2");
			Host.Do("tap");
			Host.Do("wait 6");
			Assert.Equal(125, Count(InventoryManager.ComsumableType.TNTs));
			Assert.Equal(50, Count(InventoryManager.ComsumableType.Coins));
			Assert.True(InventoryManager.instance.IsEquipped(StoreManager.instance.GetProduct("TruckArmored")));
		}

		[Fact]
		public void KillsWithAWeaponLevelItUpAndTheBlastHurtsByDistance()
		{
			StartRound();
			QuietRoad();
			// All three bears start 15 units behind the truck: near is at the blast centre, middle
			// is 2.8 away along z and far is 8 away.
			Enemy near = SpawnBear(false, 15f, 0f);
			Enemy middle = SpawnBear(false, 15f, 2.8f);
			Enemy far = SpawnBear(false, 15f, -8f);
			// inside 40% of the radius a bear dies, inside 70% it takes half the power, beyond it nothing
			Blast(near.transform.position);
			Assert.True(near.isDying);
			Assert.False(middle.isDying);
			// Middle takes half power and drops from 20 health to 10, while far keeps its 20.
			Assert.Equal(10, middle.health);
			Assert.Equal(20, far.health);
			// LevelKills counts the kills toward the next TNT level.
			Assert.Equal(1, KeychainPrefs.GetInt("GrenadeUpgrade.TNT.LevelKills", 0));

			// Four more single kills make five, which is enough for level 1; the kill counter then
			// starts again at 0.
			for (int i = 0; i < 4; i++)
			{
				Host.Do("wait 0.5");
				Enemy bear = SpawnBear(false, 20f, -3f);
				Blast(bear.transform.position);
			}
			GrenadeUpgrade tnt = GrenadeUpgradeManager.instance.GetGrenadeUpgrade(GrenadeManager.GrenadeType.TNT);
			Assert.Equal(1, tnt.GetCurrentLevel());
			Assert.Equal(1, KeychainPrefs.GetInt("GrenadeUpgrade.TNT.Level", 0));
			Assert.Equal(0, KeychainPrefs.GetInt("GrenadeUpgrade.TNT.LevelKills", -1));
			// a Cluster kill counts for the Bomb
			MissionManager.Singleton.BroadcastMessage("OnDestroyedWith", GrenadeManager.GrenadeType.Cluster);
			Assert.Equal(1, KeychainPrefs.GetInt("GrenadeUpgrade.Bomb.LevelKills", 0));
		}

		[Fact]
		public void MalletTapsKnockTheLeftBearOffTheTruck()
		{
			StartRound();
			QuietRoad();
			// A bear 12 units behind at z -1.5 takes the left seat within 20 seconds.
			SpawnBear(false, 12f, -1.5f);
			Assert.True(WaitUntil(() => EnemyManager.instance.leftBear != null, 20f), "no bear took the left seat");
			Enemy bear = EnemyManager.instance.leftBear;
			int score = GameController.instance.score;
			// Up to three taps, one second apart, stopping once the bear is dying.
			for (int i = 0; i < 3 && !bear.isDying; i++)
			{
				Host.Do("click LeftBearTapArea");
				Host.Do("wait 1");
			}
			Assert.True(bear.isDying);
			// The left seat must not stay with the dying bear.
			Assert.NotSame(bear, EnemyManager.instance.leftBear);
			Assert.True(EnemyManager.instance.hasMalletedBear);
			Assert.True(GameController.instance.score > score);
		}

		[Fact]
		public void CrateContentsReachTheInventoryThroughThePopup()
		{
			StartRound();
			// Every consumable except Coins and None, so any item a crate gives shows up in the
			// sum.
			var types = Enum.GetValues(typeof(InventoryManager.ComsumableType)).Cast<InventoryManager.ComsumableType>()
				.Where(t => t != InventoryManager.ComsumableType.Coins && t != InventoryManager.ComsumableType.None).ToArray();
			QuietRoad();
			int before = types.Sum(Count);
			Enemy crateBear = SpawnBear(true, 15f, 3f);
			// The 0.1 second wait lets the crate bear run before the blast hits it.
			Host.Do("wait 0.1");
			Blast(crateBear.transform.position);
			Host.Do("wait 1.5");
			// The item is only handed over once the popup has been clicked.
			Host.Do("click CrateItemPopup");
			Host.Do("wait 4");
			Assert.True(types.Sum(Count) > before, "the crate gave nothing");
			// A crate item also sets at least one of the toolbox overrides.
			Assert.False(string.IsNullOrEmpty(Hud.instance.leftToolboxOverride) && string.IsNullOrEmpty(Hud.instance.rightToolboxOverride));

			// a repair kit still flying to its toolbox when the round restarts is not given to the new round
			int kits = Count(InventoryManager.ComsumableType.RepairKits);
			// Starts one RepairKits item flying from the bear's position to its toolbox.
			Hud.instance.SetCrateSprite(GrenadeManager.GrenadeType.RepairKit, true, crateBear.transform.position, 1, InventoryManager.ComsumableType.RepairKits);
			Host.Do("wait 1");
			Host.Do("click PauseButton");
			Host.Do("click RestartButton");
			// OkButton confirms the restart. The 8-second wait gives the kit time to land had it
			// been kept, so an unchanged count means it was dropped.
			Host.Do("click OkButton");
			Host.Do("wait 8");
			Assert.Equal(kits, Count(InventoryManager.ComsumableType.RepairKits));
		}

		[Fact]
		public void BossBearSpawnsByDistanceKeepsItsHealthAndPaysARuby()
		{
			// The boss comes between waves and waits for its crossroad; a truck worn down by the
			// first wave's bears could die before then (about 1 run in 40), so the run is fixed and
			// the player knocks the bears off the truck with the mallet while the boss is due.
			UnityEngine.Random.seed = 1;
			Host.Start();
			Host.Do("wait 2");
			Host.Do("tap");
			Host.Do("wait 2");
			// bossInstance is typed as CoinGoblin; the cast throws at once if the object is some
			// other kind.
			BossBear boss = (BossBear)CoinGoblin.bossInstance;
			KeychainPrefs.SetInt("lifetimeDistance", 4000);
			// CanSpawn is false at a lifetime distance of 4000 and true at 6000, and a saved
			// BossHlthParam of 1 turns it false again; 0.05 is set next so the boss can come this
			// round.
			Assert.False(boss.CanSpawn());
			KeychainPrefs.SetInt("lifetimeDistance", 6000);
			Assert.True(boss.CanSpawn());
			KeychainPrefs.SetFloat("BossHlthParam", 1f);
			Assert.False(boss.CanSpawn());
			// a boss that escaped keeps its health for next time: here 5% of it, 150 points
			KeychainPrefs.SetFloat("BossHlthParam", 0.05f);
			Host.Do("click PlayButton");
			// Each poll taps both seats, so boarded bears are knocked off while the boss is due.
			// For each active bear, the failure message lists its distance behind the truck and
			// its z, with T if it reached the truck and D if it is dying.
			Assert.True(WaitUntil(() =>
			{
				Host.Do("click LeftBearTapArea");
				Host.Do("click RightBearTapArea");
				return boss.isActive;
			}, 40f), "the boss never came: wave " + EnemyManager.instance.CurrWaveCount + " waiting " + boss.isWaiting + " dying " + Truck.instance.playingDeath + " bears " + string.Join(",", UnityEngine.Object.FindObjectsOfType<Enemy>().Where(e => e.isActive).Select(e => (Truck.instance.transform.position.x - e.transform.position.x).ToString("0") + "/" + e.transform.position.z.ToString("0.0") + (e.reachedTruck ? "T" : "") + (e.isDying ? "D" : ""))));
			int coins = Count(InventoryManager.ComsumableType.Coins);
			int rubies = Count(InventoryManager.ComsumableType.Bucks);
			// each hit rolls 0 to 2 coins
			for (int i = 0; i < 6; i++) Blast(boss.transform.position);
			Host.Do("wait 2");
			Assert.False(boss.isDead);
			Assert.True(Count(InventoryManager.ComsumableType.Coins) > coins, "hits paid no coins");
			Blast(boss.transform.position);
			Blast(boss.transform.position);
			Assert.True(boss.isDead);
			Host.Do("wait 6");
			Assert.Equal(rubies + 1, Count(InventoryManager.ComsumableType.Bucks));
			// Killing the boss sets BossHlthParam back to 1, so the next boss comes at full
			// health.
			Assert.Equal(1f, KeychainPrefs.GetFloat("BossHlthParam", 0f));
			Assert.Equal(1, KeychainPrefs.GetInt("numBossBearsKilled", 0));
		}

		[Fact]
		public void ArmouredTruckHitsPayCoins()
		{
			StartRound();
			CoinGoblin truck = CoinGoblin.truckInstance;
			Assert.NotNull(truck);
			// Spawn only starts the truck's arrival; WaitUntil waits up to 20 seconds for
			// isActive.
			truck.Spawn();
			Assert.True(WaitUntil(() => truck.isActive, 20f), "the armoured truck never came");
			int coins = Count(InventoryManager.ComsumableType.Coins);
			Blast(truck.transform.position);
			Host.Do("wait 2");
			Assert.True(Count(InventoryManager.ComsumableType.Coins) > coins, "a hit paid no coins");
			Assert.False(truck.isDead);

			// set burning, then killed by blasts: the kill scores once
			QuietRoad();
			// A 5-second burn at 30 damage a second runs alongside the blasts. Either could land
			// the kill, which must still score only once.
			truck.OnNapalm(new BurnNearObjects.BurnData { BurnTime = 5f, DPS = 30f, isNapalm = false });
			for (int i = 0; i < 10 && !truck.isDead; i++) Blast(truck.transform.position);
			Assert.True(truck.isDead);
			int score = GameController.instance.score;
			Host.Do("wait 3");
			// The score read just after the kill must not grow over the next 3 seconds, while the
			// burn runs out.
			Assert.Equal(score, GameController.instance.score);
		}

		[Fact]
		public void FlamesBurnABearForTheirTimeOnly()
		{
			UnityEngine.Random.seed = 3;
			StartRound();
			QuietRoad();
			Enemy bear = SpawnBear(false, 30f, -3f);
			Host.Do("wait 0.1");
			// 1 damage a second for 5 seconds cannot kill a 20-health bear, so the burn runs its
			// full time; 7 seconds later isBurning must be off.
			bear.myEnemyCharacter.OnNapalm(new BurnNearObjects.BurnData { BurnTime = 5f, DPS = 1f, isNapalm = true });
			Host.Do("wait 7");
			Assert.False(bear.myEnemyCharacter.isBurning);
		}

		[Fact]
		public void BombSplitsStayWhereTheyDropWhenTheNextBombGoesOff()
		{
			StartRound();
			QuietRoad();
			Vector3 truck = Truck.instance.transform.position;
			Blast(truck + new Vector3(-10f, 0f, 0f), GrenadeManager.GrenadeType.Bomb);
			// Only ClusterSplit grenades without a parent count as dropped by this bomb.
			Grenade[] splits = UnityEngine.Object.FindObjectsOfType<Grenade>().Where(g => g.weaponType == GrenadeManager.GrenadeType.ClusterSplit && g.transform.parent == null).ToArray();
			Assert.Equal(3, splits.Length);
			Vector3[] dropped = splits.Select(g => g.transform.position).ToArray();
			Blast(truck + new Vector3(-30f, 0f, 5f), GrenadeManager.GrenadeType.Bomb);
			// Each split must stay within 3 units of where it dropped after a second bomb goes off
			// 20 units further back and 5 across.
			for (int i = 0; i < splits.Length; i++) Assert.True((splits[i].transform.position - dropped[i]).magnitude < 3f);
		}

		[Fact]
		public void TruckSeatsAndWaveSpeed()
		{
			StartRound();
			EnemyManager manager = EnemyManager.instance;
			Enemy left = SpawnBear(false, 40f, -3f);
			Enemy right = SpawnBear(false, 40f, 3f);
			Enemy centre = SpawnBear(false, 40f, 0.2f);
			Enemy fourth = SpawnBear(false, 40f, -0.2f);
			// The left, right and centre bears get the truck's z seats -1, 1 and 0; the fourth
			// bear finds none until a seat is released.
			Assert.True(manager.IsTruckZAvailable());
			Assert.Equal(-1f, manager.GetAvailableTruckZ(left));
			Assert.Equal(1f, manager.GetAvailableTruckZ(right));
			Assert.Equal(0f, manager.GetAvailableTruckZ(centre));
			Assert.False(manager.IsTruckZAvailable());
			manager.ReleaseTruckZ(left);
			Assert.True(manager.IsTruckZAvailable());
			// The released -1 seat goes to the fourth bear.
			Assert.Equal(-1f, manager.GetAvailableTruckZ(fourth));
			// a dying bear gives up its seat
			centre.KillImmediately();
			Assert.True(manager.IsTruckZAvailable());

			manager.CurrWaveCount = 5;
			manager.InitializeWaveDetails(0f);
			// The expected values read as 3 plus 0.3 for each of waves 2 to 5, giving 4.2. Wave 12
			// gives 3 + 10 × 0.3 + 0.15 = 6.15, that is 0.3 for waves 2 to 11 and 0.15 for wave
			// 12. An argument of 7.5 becomes the max speed as it stands.
			Assert.Equal(3f + 4 * 0.3f, manager.currMaxSpeed, 3);
			manager.CurrWaveCount = 12;
			manager.InitializeWaveDetails(0f);
			Assert.Equal(3f + 10 * 0.3f + 1 * 0.15f, manager.currMaxSpeed, 3);
			manager.InitializeWaveDetails(7.5f);
			Assert.Equal(7.5f, manager.currMaxSpeed, 3);
		}
	}
}
