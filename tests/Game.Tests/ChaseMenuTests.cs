/*
 * Drives the chase game the way a player would and checks the state the UI leaves behind. Each
 * test starts the game through Host.Start, either directly or through ToMainMenu or Play, so it
 * gets its own empty save folder unless keepSaves is passed. It then sends start-program commands
 * ("wait", "tap", "click", "key", "axis", "pause") through Host.Do and Host.Click. Results are
 * read in two ways: from Host.Screen's text, where labels appear as "[Name] text", and from the
 * game's singletons, InventoryManager and KeychainPrefs. Play needs ToMainMenu first, and GameOver
 * needs a round in progress. Tests that pass keepSaves rely on values the earlier start in the
 * same test saved.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The chase game's menus, HUD, dialogs and store (ChaseScene's UI), played through the start
	/// program's commands, and the mission rules they rest on.
	/// </summary>
	public class ChaseMenuTests
	{
		// ---- the player's steps ----

		static void ToMainMenu(bool keepSaves = false)
		{
			// With keepSaves false, Host.Start points the game at a new empty data folder, so the
			// run begins with no saved progress. With true, the previous folder stays, while the
			// engine and the game's statics are still reset.
			Host.Start(keepSaves: keepSaves);
			// About 1.5 seconds of game time pass before the tap, and one more second passes
			// before a test reads the screen the tap led to.
			Host.Do("wait 1.5");
			Host.Do("tap");
			Host.Do("wait 1");
		}

		/// <summary>
		/// Always starts from an empty save, because ToMainMenu is called with keepSaves false. The
		/// assertion stops the test at once if three seconds after PLAY no round is running.
		/// </summary>
		static void Play()
		{
			ToMainMenu();
			Host.Click("PlayButton");
			Host.Do("wait 3");
			Assert.True(Menu.instance.isInGame);
		}

		/// <summary>The round ends: the truck is wrecked (as the bears would do) and the game-over panel comes.</summary>
		static void GameOver()
		{
			// A single hit of 100000 does what the bears would do over time. The assertion after
			// four seconds confirms the round reached its game-over state.
			Truck.instance.TakeDamage(100000);
			Host.Do("wait 4");
			Assert.True(GameController.instance.isGameOverState);
		}

		static bool Shown(string name)
		{
			// Host.Click uses the same lookup and reports a miss as "nothing active named", so a
			// null here means no active object has this name.
			return EngineHost.FindAnyByName(name, true) != null;
		}

		static int Count(InventoryManager.ComsumableType type)
		{
			// Returns the live balance, so a test can read it before and after a purchase and
			// compare the two.
			return InventoryManager.GetConsumableCount(type);
		}

		static void Give(InventoryManager.ComsumableType type, int count)
		{
			// Adds to the balance as earned, and a negative count takes items away. For example,
			// Give(Coins, 1000 - Count(Coins)) sets exactly 1000 whatever the start, and
			// Give(Coins, -Count(Coins)) brings it to 0.
			InventoryManager.instance.AddItemCount(type, count, InventoryManager.TransactionType.Earned);
		}

		const InventoryManager.ComsumableType Coins = InventoryManager.ComsumableType.Coins;
		/// <summary>
		/// The Bucks consumable is what the screen texts call rubies ("5 rubies").
		/// </summary>
		const InventoryManager.ComsumableType Rubies = InventoryManager.ComsumableType.Bucks;

		// ---- main menu ----

		[Fact]
		public void MainMenuShowsAfterTheSplash()
		{
			ToMainMenu();
			// A single Screen() string is read once, so all the checks below see the same frame.
			string screen = Host.Screen();
			Assert.Contains("MainMenuRoot", screen);
			Assert.Contains("[PlayButtonLabel] PLAY", screen);
			Assert.DoesNotContain("PAUSED", screen);
			// No score label means the HUD of a round is not showing on the main menu.
			Assert.DoesNotContain("[ScoreLabel]", screen);
			Assert.False(Menu.instance.isInGame);
		}

		// ---- pause, resume, restart, quit, back key ----

		[Fact]
		public void PauseResumeBackKeyRestartAndQuit()
		{
			Play();
			Host.Click("PauseButton");
			Assert.Contains("PAUSED", Host.Screen());
			// Exactly 0 is required: a paused round must stop game time, not just slow it.
			Assert.Equal(0f, Time.timeScale);

			Host.Click("ResumeButton");
			Host.Do("wait 1");
			Assert.True(Menu.instance.isInGame);
			Assert.DoesNotContain("PAUSED", Host.Screen());

			// Back key: in a round it pauses; on the pause menu it resumes.
			Host.Do("key Escape");
			Assert.Contains("PAUSED", Host.Screen());
			Host.Do("wait 1");
			Host.Do("key Escape");
			Host.Do("wait 1");
			Assert.True(Menu.instance.isInGame);

			// Back key over the weapon dialog: the dialog closes and the round stays stopped under PAUSED.
			Host.Click("WeaponToolbox");
			// The weapon dialog stops game time as it opens (checked later in the weapon test),
			// and the Escape key is pressed while it is open.
			Host.Do("key Escape");
			Host.Do("wait 2");
			Assert.Contains("PAUSED", Host.Screen());
			Assert.False(WeaponSelectDialog.WSDInstance.IsShowing());
			Assert.Equal(0f, Time.timeScale);
			Host.Click("ResumeButton");
			Host.Do("wait 1");
			Assert.True(Menu.instance.isInGame);
			Assert.True(Time.timeScale > 0f);

			// Scoring 40 before the restart makes the check below meaningful: the score must be
			// back to 0 after the restart dialog's OK.
			GameController.instance.ScorePoints(40);
			Host.Click("PauseButton");
			Host.Click("RestartButton");
			// Restart only asks a question at this point; nothing is reset until OkButton is
			// clicked.
			Assert.Contains("Restart?", Host.Screen());
			Host.Click("OkButton");
			Host.Do("wait 1");
			Assert.Equal(0, GameController.instance.score);
			Assert.True(Menu.instance.isInGame);

			// Back key: a panel over the pause menu (the ruby gifts) closes first, then a dialog.
			Host.Click("PauseButton");
			Host.Click("GiftsButton");
			Assert.True(Shown("GiftList"));
			// One Escape press closes only the top panel: the gift list goes and PAUSED is still
			// on screen.
			Host.Do("key Escape");
			Assert.False(Shown("GiftList"));
			Assert.Contains("PAUSED", Host.Screen());
			Host.Do("wait 1");
			Host.Click("QuitButton");
			Assert.Contains("Do you really want to save progress and quit?", Host.Screen());
			// Escape over the quit question dismisses it without quitting, so the quit below
			// happens only through OK.
			Host.Do("key Escape");
			Assert.False(Dialog.Instance.IsShowing());
			Host.Do("wait 1");
			Host.Click("QuitButton");
			Host.Click("OkButton");
			// After OK the engine records a request to quit, and "svUse" is 1. The pause test
			// checks the same value after sending the app to the background.
			Assert.True(EngineHost.QuitRequested);
			Assert.Equal(1, KeychainPrefs.GetInt("svUse"));
		}

		// ---- save and resume a run ----

		[Fact]
		public void RunSavedOnPauseResumesOnTheNextStart()
		{
			Play();
			// The values are distinct and differ from a fresh start (score 120, distance 77, 2
			// damage, first mission at 3), so each one read back can only have come from the save.
			GameController.instance.ScorePoints(120);
			GameController.instance.SetDistance(77);
			Truck.instance.TakeDamage(2);
			// Health is read after the damage instead of being worked out, so the test does not
			// depend on the truck's starting health.
			int health = Truck.instance.health;
			MissionManager.Singleton.ActiveMissions[0].CurAmount = 3;
			// The start program's "pause" command stands for the app going to the background, and
			// "svUse" being 1 shows the run was saved by then.
			Host.Do("pause");
			Assert.Equal(1, KeychainPrefs.GetInt("svUse"));

			// The app is killed in the background and started again.
			ToMainMenu(keepSaves: true);
			string screen = Host.Screen();
			Assert.Contains("PAUSED", screen);
			Assert.Contains("[MenuScoreLabel] 120", screen);
			// The saved run opens directly on the pause menu showing its score, with no main menu
			// in between.
			Assert.DoesNotContain("MainMenuRoot", screen);
			Assert.Equal(120, GameController.instance.score);
			Assert.Equal(77, GameController.instance.distance);
			Assert.Equal(health, Truck.instance.health);
			Assert.Equal(3, MissionManager.Singleton.ActiveMissions[0].CurAmount);

			Host.Click("ResumeButton");
			Host.Do("wait 1");
			Assert.True(Menu.instance.isInGame);
			Assert.Equal(120, GameController.instance.score);
		}

		// ---- choose a weapon ----

		[Fact]
		public void WeaponChosenInTheSelectionDialogIsEquippedAndRemembered()
		{
			Play();
			Host.Click("WeaponToolbox");
			Assert.Contains("Weapon Selection", Host.Screen());
			// The dialog stops game time while it is open, and time runs again once a weapon is
			// selected (checked below).
			Assert.Equal(0f, Time.timeScale);
			// Clicking a weapon button only shows that weapon in the dialog; it is equipped only
			// after SelectWeaponButton.
			Host.Click("RockButton");
			Host.Do("wait 0.5");
			Assert.Contains("[WeaponName] ROCK", Host.Screen());
			Host.Click("SelectWeaponButton");
			Host.Do("wait 1");
			Assert.Equal(GrenadeManager.GrenadeType.Rock, GrenadeManager.instance.currentWeapon);
			// The choice is stored under "lastWeapKey" as the int value of the GrenadeType.
			Assert.Equal((int)GrenadeManager.GrenadeType.Rock, KeychainPrefs.GetInt("lastWeapKey"));
			Assert.False(WeaponSelectDialog.WSDInstance.IsShowing());
			Assert.True(Time.timeScale > 0f);

			// A weapon with none left cannot be selected: no SELECT button.
			Host.Click("WeaponToolbox");
			Host.Click("MolotovButton");
			Host.Do("wait 0.5");
			Assert.Contains("[WeaponName] MOLOTOV", Host.Screen());
			// With no molotovs in a fresh save, the dialog shows the weapon but offers no SELECT.
			Assert.False(Shown("SelectWeaponButton"));
			Host.Click("WeaponCloseButton");
			Host.Do("wait 1");

			// With the flame bale chosen from the power-ups, the weapon dialog opens on it and TNT can be picked.
			Give(InventoryManager.ComsumableType.FlameBale, 5);
			Host.Click("PowerupToolbox");
			Host.Click("FlameBaleButton");
			Host.Do("wait 0.5");
			Host.Click("SelectPowerupButton");
			Host.Do("wait 1");
			Assert.Equal(GrenadeManager.GrenadeType.FlameBale, GrenadeManager.instance.currentWeapon);
			Host.Click("WeaponToolbox");
			// The weapon dialog opens on the weapon currently equipped, here the flame bale chosen
			// as a power-up.
			Assert.Contains("[WeaponName] FLAMEBALE", Host.Screen());
			Host.Click("TNTButton");
			Host.Do("wait 0.5");
			Host.Click("SelectWeaponButton");
			Host.Do("wait 1");
			Assert.Equal(GrenadeManager.GrenadeType.TNT, GrenadeManager.instance.currentWeapon);
		}

		// ---- buy weapon ammo ----

		[Fact]
		public void AmmoBoughtWithCoinsAndTheStoreWhenShort()
		{
			Play();
			// The balance is set to exactly 1000 so the price can be read from it. Slot 1 gives 5
			// molotovs and leaves 900, so it costs 100 coins.
			Give(Coins, 1000 - Count(Coins));
			Host.Click("WeaponToolbox");
			Host.Click("MolotovButton");
			Host.Do("wait 0.5");
			Assert.Contains("[BuyQty1] 5", Host.Screen());
			Host.Click("BuySlot1");
			Assert.Equal(5, Count(InventoryManager.ComsumableType.Molotovs));
			Assert.Equal(900, Count(Coins));
			Assert.True(Shown("SelectWeaponButton"));
			Host.Click("SelectWeaponButton");
			Host.Do("wait 1");
			Assert.Equal(GrenadeManager.GrenadeType.Molotov, GrenadeManager.instance.currentWeapon);

			// Too few coins: the store opens and nothing is bought.
			Give(Coins, -Count(Coins));
			Host.Click("WeaponToolbox");
			Host.Do("wait 0.5");
			// The dialog opens on the molotov, the weapon selected last.
			Assert.Contains("[WeaponName] MOLOTOV", Host.Screen());
			// With no coins, the buy opens the coin store instead, which offers the ruby-to-coins
			// swap, and the molotov count stays at 5.
			Host.Click("BuySlot3");
			Assert.True(IAPPanel.instance.IsShowing());
			Assert.True(Shown("RubyToCoinsButton"));
			Assert.Equal(5, Count(InventoryManager.ComsumableType.Molotovs));
		}

		[Fact]
		public void HudWeaponButtonOpensItsBuyPanelAndBuysAndEquips()
		{
			Play();
			Give(Coins, 1000 - Count(Coins));
			// The HUD's own weapon buttons open their buy slide-out while the game stands still.
			Host.Click("WeaponToolbox");
			// This button is clicked after the weapon toolbox has been opened, while game time is
			// stopped.
			Host.Click("HudWrenchButton");
			Assert.True(Shown("LeftBuyPanel"));
			Assert.Contains("[HudBuyQty1] 5", Host.Screen());
			Host.Click("HudBuySlot1");
			Host.Do("wait 1");
			Assert.Equal(5, Count(InventoryManager.ComsumableType.Wrenches));
			// This matches the molotov's slot 1: 5 items for 100 coins, from 1000 down to 900. The
			// buy also equips the wrench.
			Assert.Equal(900, Count(Coins));
			Assert.Equal(GrenadeManager.GrenadeType.Wrench, GrenadeManager.instance.currentWeapon);
		}

		// ---- upgrade or unlock a weapon with rubies ----

		[Fact]
		public void WeaponUpgradedAndUnlockedWithRubies()
		{
			Play();
			// A budget of 30 rubies covers the upgrade (5) and the darts unlock (20), leaving 5,
			// which is too few for the plunger.
			Give(Rubies, 30);
			Host.Click("WeaponToolbox");
			Host.Do("wait 0.5");
			// A fresh save opens the weapon dialog on TNT, the starting weapon.
			Assert.Contains("[WeaponName] TNT", Host.Screen());
			GrenadeUpgrade tnt = GrenadeUpgradeManager.instance.GetGrenadeUpgrade(GrenadeManager.GrenadeType.TNT);
			Assert.Equal(0, tnt.GetCurrentLevel());
			Host.Click("UpgradeWeaponButton");
			Assert.Contains("Upgrade weapon for 5 rubies?", Host.Screen());
			Host.Click("OkButton");
			// Three seconds pass after OK before the upgrade level is read.
			Host.Do("wait 3");
			Assert.Equal(1, tnt.GetCurrentLevel());
			Assert.Equal(25, Count(Rubies));

			Host.Click("DartsButton");
			Host.Do("wait 0.5");
			Assert.True(Shown("UnlockWeaponButton"));
			Host.Click("UnlockWeaponButton");
			Assert.Contains("Unlock weapon for 20 rubies?", Host.Screen());
			Host.Click("OkButton");
			Host.Do("wait 0.5");
			// Unlocking darts writes 1 under "UnlockDarts", and the unlock button disappears for
			// that weapon.
			Assert.Equal(1, KeychainPrefs.GetInt("UnlockDarts"));
			Assert.Equal(5, Count(Rubies));
			Assert.False(Shown("UnlockWeaponButton"));

			// Not enough rubies: the store instead of the question.
			Host.Click("PlungerButton");
			Host.Do("wait 0.5");
			Host.Click("UnlockWeaponButton");
			Assert.True(IAPPanel.rubyInstance.IsShowing());
			// The failed unlock writes no key at all for the plunger.
			Assert.False(KeychainPrefs.HasKey("UnlockPlunger"));
		}

		// ---- power-ups ----

		[Fact]
		public void PowerupsFromThePowerupDialog()
		{
			Play();
			Give(InventoryManager.ComsumableType.Nukes, 1);
			Give(InventoryManager.ComsumableType.Mallets, 1);
			// Starting from exactly 1000 coins, the electric-fence slot 1 gives 2 fences and
			// leaves 850, so it costs 150.
			Give(Coins, 1000 - Count(Coins));
			Host.Click("PowerupToolbox");
			Assert.Contains("Power-up Selection", Host.Screen());

			// A power-up is shown and sold in the dialog (it has no levels: no upgrade button).
			Host.Click("ElecFenceButton");
			Host.Do("wait 0.5");
			string screen = Host.Screen();
			Assert.Contains("[PowerupName] ELECTRIC FENCE", screen);
			Assert.Contains("[PowerupBuyQty1] 2", screen);
			// The electric fence shows no upgrade button in this dialog.
			Assert.False(Shown("UpgradePowerupButton"));
			Host.Click("PowerupBuySlot1");
			Assert.Equal(2, Count(InventoryManager.ComsumableType.ElecFence));
			Assert.Equal(850, Count(Coins));
			Host.Click("SelectPowerupButton");
			Host.Do("wait 1");
			Assert.True(ElectricFence.instance.IsActive());

			Host.Click("PowerupToolbox");
			Host.Click("MalletButton");
			Host.Do("wait 0.5");
			Host.Click("SelectPowerupButton");
			Host.Do("wait 1");
			// Selecting the mallet power-up switches the mallet to its Big type.
			Assert.Equal(Mallet.MalletType.Big, MalletManagerFix.instance.currMalletType);

			// A nuke is armed from the dialog and fired with its HUD button.
			Host.Click("PowerupToolbox");
			Host.Click("NukeButton");
			Host.Do("wait 0.5");
			Host.Click("SelectPowerupButton");
			Host.Do("wait 1");
			Assert.True(Shown("UseNukeButton"));
			Host.Click("UseNukeButton");
			// Firing uses the one nuke given above (1 to 0), and the fire button goes away with
			// it.
			Assert.Equal(0, Count(InventoryManager.ComsumableType.Nukes));
			Assert.False(Shown("UseNukeButton"));
		}

		// ---- gamepad ----

		[Fact]
		public void GamepadTapsTheSplashThrowsPausesAndFiresTheNuke()
		{
			// The test starts the game directly instead of through ToMainMenu, so that the A
			// button (JoystickButton0), not a tap, moves on from the splash.
			Host.Start();
			Host.Do("wait 1.5");
			Host.Do("key JoystickButton0");
			Host.Do("wait 1");
			Assert.Contains("MAIN MENU", Host.Screen());
			Host.Click("PlayButton");
			Host.Do("wait 3");

			// A throws the weapon at the stick's aim
			Host.Do("axis Horizontal 0.6");
			Host.Do("key JoystickButton0");
			// A count of 99 after one press of A is what the test takes as the throw having
			// happened.
			Assert.Equal(99, Count(InventoryManager.ComsumableType.TNTs));
			// The stick is set back to 0 so later inputs are not aimed.
			Host.Do("axis Horizontal 0");

			// the d-pad opens the weapon dialog (left) and the power-up dialog (right)
			Host.Do("axis DpadHorizontal -1");
			// Each d-pad push is followed by a return to 0 before the dialog is checked.
			Host.Do("axis DpadHorizontal 0");
			Assert.True(WeaponSelectDialog.WSDInstance.IsShowing());
			Host.Do("axis DpadHorizontal 1");
			Host.Do("axis DpadHorizontal 0");
			Assert.True(WeaponSelectDialog.PSDInstance.IsShowing());
			// Opening the power-up dialog closes the weapon dialog, so only one of the two is
			// showing.
			Assert.False(WeaponSelectDialog.WSDInstance.IsShowing());
			Host.Click("PowerupCloseButton");
			Host.Do("wait 1");

			// Y fires a nuke in stock; Start pauses
			Give(InventoryManager.ComsumableType.Nukes, 1);
			// JoystickButton3 (Y) fires the nuke and JoystickButton10 (Start) pauses.
			Host.Do("key JoystickButton3");
			Assert.Equal(0, Count(InventoryManager.ComsumableType.Nukes));
			Host.Do("key JoystickButton10");
			Assert.Contains("PAUSED", Host.Screen());
		}

		// ---- missions, XP, player level ----

		[Fact]
		public void FinishedMissionsGiveXPAndALevelWithItsCoins()
		{
			Play();
			// Score 25 and Finish a game are the first two starter missions; with the hardcoded
			// third (take out 10 bears) unfinished, two missions give 2 XP: 4 of the 3 for level 2,
			// one carried over.
			MissionManager.Singleton.XP = 2;
			// A score of 30 is above the goal of 25, so the first mission is finished before the
			// round ends.
			GameController.instance.ScorePoints(30);
			Assert.True(MissionManager.Singleton.ActiveMissions[0].IsFinished());
			int coins = Count(Coins);
			GameOver();
			Host.Do("wait 6");
			Assert.Contains("LEVEL 2!", Host.Screen());
			// Reaching level 2 pays 100 coins on top of the balance read before the game over.
			Assert.Equal(coins + 100, Count(Coins));
			Host.Click("LevelUpOkButton");
			Host.Do("wait 4");
			// The saved "Mission_Level" is 1 while the label reads Level 2, so the stored value is
			// one below the level shown. "Mission_XP" holds the 1 XP carried over.
			Assert.Equal(1, KeychainPrefs.GetInt("Mission_Level"));
			Assert.Equal(1, KeychainPrefs.GetInt("Mission_XP"));
			Assert.Contains("[LevelLabel] Level 2", Host.Screen());
			// The finished Score 25 mission is no longer listed after the level-up.
			Assert.DoesNotContain("Score 25 points in one game", Host.Screen());
		}

		// ---- skip a mission with rubies ----

		[Fact]
		public void MissionSkippedWithRubiesOnTheGameOverPanel()
		{
			Play();
			GameOver();
			Host.Do("wait 5");
			Give(Rubies, 3);
			string first = MissionManager.Singleton.ActiveMissions[0].Key;
			Host.Click("SkipMission1");
			// The skip costs 1 ruby, so 3 become 2 after OK.
			Assert.Contains("Complete mission for 1 ruby?", Host.Screen());
			Host.Click("OkButton");
			Host.Do("wait 4");
			Assert.Equal(2, Count(Rubies));
			// The key in slot 0 changes, so the skipped mission was replaced.
			Assert.NotEqual(first, MissionManager.Singleton.ActiveMissions[0].Key);
			// one XP for finishing the game, one for the skipped mission
			Assert.Equal(2, MissionManager.Singleton.XP);
		}

		// ---- unlock the next bear ----

		[Fact]
		public void NextBearUnlockedWithRubies()
		{
			Play();
			GameOver();
			Host.Do("wait 5");
			BearOutfits.OutfitDetails next = NextUnlockManager.instance.GetNextBear();
			Assert.Contains("[UnlockNowPrice] " + next.rubyPrice, Host.Screen());
			Host.Click("UnlockNextButton");
			// With no rubies given yet, the unlock opens the ruby store.
			Assert.True(IAPPanel.rubyInstance.IsShowing());
			IAPPanel.instance.Dismiss();

			Give(Rubies, next.rubyPrice);
			Host.Click("UnlockNextButton");
			Host.Click("OkButton");
			Assert.True(BearOutfits.IsOutfitPurchased(next));
			// Exactly the bear's price is given and 0 is left, so the whole price was taken. The
			// next bear offered then changes.
			Assert.Equal(0, Count(Rubies));
			Assert.NotEqual(next, NextUnlockManager.instance.GetNextBear());
		}

		// ---- world select ----

		[Fact]
		public void SecondWorldBoughtWithRubiesThenTravelledTo()
		{
			Play();
			GameOver();
			Host.Do("wait 5");
			Host.Click("ContinueButton");
			Assert.True(Shown("EgyptWorldButton"));
			Host.Click("EgyptWorldButton");
			Assert.Contains("Unlock Egypt", Host.Screen());
			Host.Click("OkButton");
			// Without rubies, OK on the Egypt question opens the ruby store and saves no bought
			// key.
			Assert.True(IAPPanel.rubyInstance.IsShowing());
			Assert.False(KeychainPrefs.HasKey(WorldSelectPanel.EGYPT_BOUGHT_PARAM));
			IAPPanel.instance.Dismiss();

			Give(Rubies, 99);
			Host.Click("EgyptWorldButton");
			Host.Click("OkButton");
			Assert.Equal(1, KeychainPrefs.GetInt(WorldSelectPanel.EGYPT_BOUGHT_PARAM));
			// With 99 rubies given, the purchase leaves 0 and stores 1 under the Egypt key. A
			// third click then travels to that world.
			Assert.Equal(0, Count(Rubies));
			Host.Click("EgyptWorldButton");
			Host.Do("wait 3");
			Assert.Equal("egypt", RoadTileManager.instance.currentScene);
			Assert.True(Menu.instance.isInGame);
		}

		// ---- rubies to coins ----

		[Fact]
		public void RubyConvertedToCoinsInTheStore()
		{
			Play();
			// The time scale is read before the store opens, so the check at the end shows the
			// store gave it back unchanged.
			float speed = Time.timeScale;
			Give(Rubies, 2);
			int coins = Count(Coins);
			Host.Click("BuyCoinsButton");
			Assert.True(IAPPanel.instance.IsShowing());
			Assert.Contains("[RubyToCoinsButtonName] Ruby To Coins", Host.Screen());
			Host.Click("RubyToCoinsButton");
			// One ruby becomes 100 coins (2 rubies to 1), and the first swap leaves "cOin2RubyTx"
			// at 1.
			Assert.Equal(coins + 100, Count(Coins));
			Assert.Equal(1, Count(Rubies));
			Assert.Equal(1, KeychainPrefs.GetInt("cOin2RubyTx"));

			// No rubies left: the ruby store, no coins.
			Host.Click("RubyToCoinsButton");
			// The first of these two clicks swaps the last ruby (coins + 200 in total). The second
			// finds none left and opens the ruby store instead.
			Host.Click("RubyToCoinsButton");
			Assert.Equal(coins + 200, Count(Coins));
			Assert.Equal(0, Count(Rubies));
			Assert.True(IAPPanel.rubyInstance.IsShowing());
			// opened again over itself, the store still gives the round its time back when closed
			Host.Click("BuyCoinsButton");
			Host.Click("IAPCloseButton");
			Assert.False(IAPPanel.instance.IsShowing());
			Assert.Equal(speed, Time.timeScale);
		}

		// ---- hints ----

		[Fact]
		public void SwipeHandAndRunningOutOfTNTAsk()
		{
			Play();
			Host.Do("wait 1");
			Assert.True(Hud.instance.handSprite.GetComponent<TweenPosition>().tweenFactor > 0f);

			// Until the mallet has hit a bear, a bear attacking the truck shows "TAP!" instead of
			// hurting it.
			int health = Truck.instance.health;
			// The loop waits up to 30 seconds, one at a time, for a bear to reach the truck, so
			// the test does not depend on the exact moment. It stops as soon as "TAP!" shows.
			for (int i = 0; i < 30 && !Host.Screen().Contains("TAP!"); i++)
			{
				Host.Do("wait 1");
			}
			Assert.Contains("TAP!", Host.Screen());
			Assert.Equal(health, Truck.instance.health);

			Assert.Equal(GrenadeManager.GrenadeType.TNT, GrenadeManager.instance.currentWeapon);
			// TNT is set to exactly 1 so that the single swipe below uses up the last one.
			Give(InventoryManager.ComsumableType.TNTs, 1 - Count(InventoryManager.ComsumableType.TNTs));
			// A swipe up the screen, from y 100 to 600 at x 640 in 6 steps, throws the TNT.
			EngineHost.Swipe(new Vector2(640, 100), new Vector2(640, 600), 6);
			Host.Do("wait 2");
			Assert.Contains("BUY MORE TNT?", Host.Screen());
			Host.Click("OkButton");
			Assert.True(WeaponSelectDialog.WSDInstance.IsShowing());
			Assert.Contains("[WeaponName] TNT", Host.Screen());
		}

		// ---- options ----

		[Fact]
		public void OptionsToggleAndFacebookLogout()
		{
			// Music switched off and Facebook connected in an earlier run.
			ToMainMenu();
			// This first start makes the empty folder. The settings are written and saved into it,
			// then read back by the keepSaves start below.
			KeychainPrefs.SetInt(SoundManager.musicParam, 0);
			KeychainPrefs.SetInt("fbCnctd", 1);
			KeychainPrefs.Save();
			ToMainMenu(keepSaves: true);
			Host.Click("OptionsButton");
			Assert.Contains("[Title] Options", Host.Screen());
			ToggleMusic music = EngineHost.FindAnyByName("MusicToggle", true).GetComponent<ToggleMusic>();
			// With music saved as off, the toggle's slash shows and no music plays. Each click
			// below flips the saved value, the slash and playback together.
			Assert.True(music.slash.enabled);
			AudioSource musicSource = SoundManager.instance.musicSource;
			Assert.False(musicSource.isPlaying);
			Host.Click("MusicToggle");
			Assert.Equal(1, KeychainPrefs.GetInt(SoundManager.musicParam));
			Assert.False(music.slash.enabled);
			Assert.True(musicSource.isPlaying);
			Host.Click("MusicToggle");
			Assert.Equal(0, KeychainPrefs.GetInt(SoundManager.musicParam));
			Assert.True(music.slash.enabled);
			Assert.False(musicSource.isPlaying);
			Host.Click("MusicToggle");
			Assert.Equal(1, KeychainPrefs.GetInt(SoundManager.musicParam));
			Assert.True(musicSource.isPlaying);
			Host.Click("SoundToggle");
			Assert.Equal(0, KeychainPrefs.GetInt(SoundManager.soundParam));
			Assert.False(SoundManager.instance.SoundEnabled());
			// The vibrate setting is read first because its starting value is not fixed here. The
			// click must store the opposite value.
			bool vibrate = ToggleMusic.IsVibrateEnabled();
			Host.Click("VibrateToggle");
			Assert.Equal(vibrate ? 0 : 1, KeychainPrefs.GetInt("vbrt"));
			Host.Click("InvertToggle");
			Assert.Equal(1, KeychainPrefs.GetInt("invrtd"));
			Host.Click("InvertToggle");
			Assert.Equal(0, KeychainPrefs.GetInt("invrtd"));

			Host.Click("LogoutButton");
			Host.Do("wait 3");
			// Three seconds after logout, the game is no longer connected, "fbCnctd" is 0 and the
			// logout button is gone.
			Assert.False(SocialManager.instance.IsConnectedToFB());
			Assert.Equal(0, KeychainPrefs.GetInt("fbCnctd"));
			Assert.False(Shown("LogoutButton"));
			Host.Do("key Escape");
			Assert.False(Shown("OptionsCloseButton"));
			Assert.Contains("MainMenuRoot", Host.Screen());
			// connected again, the options offer the logout again
			SocialManager.instance.DoFacebookLogin(null);
			Host.Do("wait 1");
			Host.Click("OptionsButton");
			Assert.True(Shown("LogoutButton"));
		}

		// ---- the rules the missions rest on ----

		public static IEnumerable<object[]> MissionEvents()
		{
			// mission, what the game broadcasts, its argument, progress after it
			yield return new object[] { "Score25SingleEasy", "OnScored", 30, 25 };
			yield return new object[] { "HitBear10EasySingle", "OnDestroyed", DestroyedMission.EnemyType.Bear, 1 };
			yield return new object[] { "HitBear10EasySingle", "OnDestroyed", DestroyedMission.EnemyType.Rhino, 0 };
			yield return new object[] { "TNTKills20Hard", "OnDestroyedWith", GrenadeManager.GrenadeType.TNT, 1 };
			yield return new object[] { "TNTKills20Hard", "OnDestroyedWith", GrenadeManager.GrenadeType.Molotov, 0 };
			yield return new object[] { "UseNuke", "OnItemUsed", new ItemUsedMission.ItemUsed { Type = GrenadeManager.GrenadeType.BossNuke, Amount = 1 }, 1 };
			yield return new object[] { "CollectCoins100EasySingle", "OnCollected", 40, 40 };
			yield return new object[] { "Travel500Medium", "OnTravelled", 120, 120 };
			yield return new object[] { "FinishedGames1EasySingle", "OnFinishedGames", null, 1 };
			yield return new object[] { "CriticalHit1EasySingle", "OnCriticallyHit", null, 1 };
		}

		[Theory]
		[MemberData(nameof(MissionEvents))]
		public void MissionProgressFollowsItsKindOfEvent(string key, string message, object arg, int expected)
		{
			ToMainMenu();
			// Missions are child objects of MissionManager named by their keys. They exist once
			// the main menu is up.
			Mission mission = MissionManager.Singleton.transform.Find(key).GetComponent<Mission>();
			// The mission is reset before the event, so the progress checked comes from this one
			// broadcast.
			mission.Reset();
			mission.gameObject.SetActive(true);
			if (arg == null)
			{
				// DontRequireReceiver keeps Unity from raising an error when an object has no
				// method by that name.
				MissionManager.Singleton.BroadcastMessage(message, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				MissionManager.Singleton.BroadcastMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			}
			Assert.Equal(expected, mission.CurAmount);
			// A mission counts as finished exactly when its progress equals its goal; for example,
			// the Score 25 row is finished at 25.
			Assert.Equal(expected == mission.GoalAmount, mission.IsFinished());
		}

		[Fact]
		public void ASlotIsStillFilledWhenItsPoolIsRecycled()
		{
			ToMainMenu();
			MissionManager manager = MissionManager.Singleton;
			// With the hardcoded missions cleared and the level set to 2, only the three missions
			// chosen below are in play.
			manager.HardcodedMissions.Clear();
			manager.MissionLevel = 2;
			string[] keys = { "UseTNT", "DestroyTruck1EasySingle", "Travel500Medium" };
			for (int i = 0; i < 3; i++)
			{
				// The mission already in each slot is deactivated before it is replaced.
				manager.ActiveMissions[i].gameObject.SetActive(false);
				manager.ActiveMissions[i] = manager.transform.Find(keys[i]).GetComponent<Mission>();
				manager.ActiveMissions[i].gameObject.SetActive(true);
				manager.ActiveMissions[i].Reset();
			}
			// the finished mission is swapped out; the one free mission left is of UseTNT's kind
			manager.ActiveMissions[1].MakeFinished();
			// The finished mission is added to completedMissions before a new one is requested.
			manager.completedMissions.Add(manager.ActiveMissions[1]);
			manager.RequestNewMission(1);
			Assert.NotNull(manager.ActiveMissions[1]);
		}

		[Fact]
		public void PerGameMissionsStartOverEachRoundLifetimeOnesKeepTheirProgress()
		{
			ToMainMenu();
			Mission perGame = MissionManager.Singleton.ActiveMissions[0];
			// Slot 0 of a fresh save holds a mission with Lifetime false.
			Assert.False(perGame.Lifetime);
			perGame.CurAmount = 10;
			Mission lifetime = MissionManager.Singleton.transform.Find("HitCrate1EasyLifetime").GetComponent<Mission>();
			lifetime.gameObject.SetActive(true);
			lifetime.CurAmount = 1;
			Host.Click("PlayButton");
			Host.Do("wait 3");
			// Starting a round sets the per-game mission back to 0, while the lifetime mission
			// keeps its 1.
			Assert.Equal(0, perGame.CurAmount);
			Assert.Equal(1, lifetime.CurAmount);
		}
	}
}
