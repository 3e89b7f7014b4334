/*
 * Plays the sniper game from the main menu through Host commands and device tilt, and checks
 * screen text, KeychainPrefs keys and coin counts. The helpers at the end chain together:
 * StartMenu boots to the menu, OpenWorld1 opens the first world, and PlayLevel and Play get past
 * the mission info, any tutorial and the countdown. ShootTarget then steers
 * EngineHost.Acceleration until the crosshair covers a named object, and presses fire. The level
 * loader's static flags are reset before each test and after each simulated relaunch, because
 * statics outlive Host.Start. Tests that need a network day start a LocalServer and point
 * GAME_TIME_URL at it; Dispose closes the servers and sets the time address and tilt back.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The sniper game: started as `start -- MainMenu`, played through the start program's
	/// commands; aiming is the player tilting the device (EngineHost.Acceleration).
	/// </summary>
	public class SniperTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so the statics are reset before every test.
		/// </summary>
		public SniperTests()
		{
			ResetLaunchStatics();
		}

		/// <summary>A new launch: the level loader's statics as a new process has them.</summary>
		static void ResetLaunchStatics()
		{
			LoadNextLevel.fromMainMenu = false;
			LoadNextLevel.openLvlSelect = false;
			LoadNextLevel.showEliteUnlockedDialog = false;
			LoadNextLevel.worldToOpen = 1;
			LoadNextLevel.eliteMode = false;
			LoadNextLevel.lvlsPlayedSinceAd = 0;
		}

		/// <summary>
		/// Every LocalServer that StartWithNetworkTime creates, kept so that Dispose can close them
		/// once the test ends.
		/// </summary>
		readonly List<LocalServer> servers = new List<LocalServer>();

		public void Dispose()
		{
			servers.ForEach(server => server.Dispose());
			// The variable, TIME_URL and the tilt are all set back, so nothing from this test's
			// launch carries into the next one.
			Environment.SetEnvironmentVariable("GAME_TIME_URL", null);
			GameConstants.TIME_URL = "YOUR_TIME_URL";
			// (0, 0, -1) is the device held still, the same value AimAt leaves behind.
			EngineHost.Acceleration = new Vector3(0f, 0f, -1f);
		}

		// ---- main menu ----

		[Fact]
		public void MainMenuButtonsShareOpenOffersAndQuit()
		{
			StartMenu();
			string screen = Host.Screen();
			Assert.Contains("[MapButtonText] Play", screen);
			Assert.Contains("[Coins] 0", screen);
			Assert.DoesNotContain("VideosButton", screen);

			// Cleared first, so the assertion below sees only the dialog opened by this click.
			FacebookAndroid.shownDialogs.Clear();
			Host.Do("click ShareButton");
			Assert.Equal(1, KeychainPrefs.GetInt("fbCnctd", 0));
			Assert.NotEmpty(FacebookAndroid.shownDialogs);

			Host.Do("click OfferwallButton");
			Assert.Contains("[OfferwallVideoText] Watch a video", Host.Screen());
			// Watching the offerwall video pays 10 coins within a second.
			Host.Do("click OfferwallVideo");
			Host.Do("wait 1");
			Assert.Equal(10, Coins());

			// Escape on the main menu asks whether to quit; OK then sets EngineHost.QuitRequested.
			Host.Do("key Escape");
			Assert.Contains("[Title] Quit?", Host.Screen());
			Host.Do("click OkButton");
			Assert.True(EngineHost.QuitRequested);
		}

		// ---- world map, level select, level info, load level ----

		[Fact]
		public void WorldMapLevelSelectAndInfoLoadTheLevel()
		{
			StartMenu();
			OpenWorld1();
			string map = Host.Screen();
			Assert.Contains("[W1L1New] NEW MISSION", map);
			Assert.Contains("[W1L2Locked] CLASSIFIED", map);

			Host.Do("click MissionW1L1");
			Assert.Contains("[InfoConditions] Take out the sergeant. Spare the kittens.", Host.Screen());
			Assert.DoesNotContain("EliteCheckbox", Host.Screen());
			Host.Do("click PlayButton");
			Host.Do("wait 2");
			Assert.Contains("[LevelName] Sergeant Barkley", Host.Screen());
			Assert.NotNull(EngineHost.FindAnyByName("Sergeant", true));
			Assert.Null(EngineHost.FindAnyByName("MainMenuPanel", false));
		}

		/// <summary>
		/// With no stars on W1L1 the second mission is locked; with one star it opens and shows the
		/// weapon it needs.
		/// </summary>
		[Theory]
		[InlineData(0, "[Title] Locked")]
		[InlineData(1, "[YouNeed] For this mission you need the following weapon")]
		public void SecondMissionOpensOnlyOnceTheFirstHasStars(int firstLevelStars, string shown)
		{
			StartMenu();
			// Set before OpenWorld1, so the map sees the stars when it opens.
			KeychainPrefs.SetInt("Stars4LvlW1L1", firstLevelStars);
			OpenWorld1();
			Host.Do("click MissionW1L2");
			Assert.Contains(shown, Host.Screen());
		}

		[Fact]
		public void EliteModeOpensOnFirstClearAndPlaysTheEliteLevel()
		{
			StartMenu();
			OpenWorld1();
			PlayLevel("W1L1");
			ShootTarget("Sergeant");
			// Clearing W1L1 for the first time and pressing Next brings up the elite unlock
			// dialog.
			Host.Do("wait 5");
			Host.Do("click NextButton");
			Host.Do("wait 3");
			Assert.Contains("[Title] Elite Missions Unlocked!", Host.Screen());
			Host.Do("click OkButton");

			Host.Do("click MissionW1L1");
			string info = Host.Screen();
			Assert.Contains("[InfoElite] ELITE MODE", info);
			Assert.Contains("[InfoConditions] Take out the sergeant and his bodyguard within 20 seconds.", info);
			// Clicking the mission again now opens its elite info, and the elite level adds a
			// bodyguard and a 20-second limit.
			Play();
			Assert.NotNull(EngineHost.FindAnyByName("Bodyguard", true));
			ShootTarget("Sergeant");
			// The 2.5 seconds between the two shots stays well inside the 20-second limit.
			Host.Do("wait 2.5");
			ShootTarget("Bodyguard");
			Host.Do("wait 3");
			Assert.Contains("[SuccessTitle] Mission Accomplished!", Host.Screen());
			Assert.True(KeychainPrefs.GetInt("Stars4LvlW1L1Elite", 0) > 0);
			// 1000 for the normal clear plus 2000 for the elite clear.
			Assert.Equal(1000 + 2000, Coins());
			// the elite best is kept under its own key, though lower than the normal best
			int eliteBest = KeychainPrefs.GetInt("bestHS4LvlW1L1Elite", 0);
			// The range runs from 1 to one below the normal best, so the elite best is stored even
			// though it is lower.
			Assert.InRange(eliteBest, 1, KeychainPrefs.GetInt("bestHS4LvlW1L1", 0) - 1);
			Assert.Contains("[SuccessScore] " + eliteBest, Host.Screen());
		}

		// ---- buy the required gun ----

		[Fact]
		public void RequiredGunIsBoughtWithCashButNotWithAnUnpaidPurchase()
		{
			StartMenu();
			// Three stars on W1L1 open W1L2, which needs the 3000-coin silenced sniper.
			KeychainPrefs.SetInt("Stars4LvlW1L1", 3);
			OpenWorld1();
			Host.Do("click MissionW1L2");
			Assert.Contains("[GunPrice] 3000", Host.Screen());

			// short of cash: the panel offers the purchase instead
			Host.Do("click BuyGunCoins");
			Assert.Contains("[Title] Need more cash!", Host.Screen());
			Host.Click("NoButton");
			// With 0 coins, neither declining the offer nor the failed purchase gives the gun.
			Assert.Equal(0, KeychainPrefs.GetInt("SilencedSniper", 0));
			InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Coins, 5000, InventoryManager.TransactionType.Earned);

			// This purchase is never paid, so coins stay at 5000 and the gun stays locked.
			Host.Do("click BuyGunIap");
			Host.Do("wait 1");
			Assert.Equal(5000, Coins());
			Assert.Equal(0, KeychainPrefs.GetInt("SilencedSniper", 0));

			// 5000 - 3000 = 2000. Buying also equips the gun and moves the panel on to the mission
			// info.
			Host.Do("click BuyGunCoins");
			Assert.Equal(2000, Coins());
			Assert.Equal(1, KeychainPrefs.GetInt("SilencedSniper", 0));
			Assert.Equal("SilencedSniper", KeychainPrefs.GetString("EQUIPPED.Gun"));
			Assert.Contains("[InfoTarget] Colonel Fang", Host.Screen());
			Play();
			Assert.Contains("[LevelName] Colonel Fang", Host.Screen());
		}

		// ---- play a level ----

		[Fact]
		public void ClearingALevelSavesStarsScoreAndPaysThenNextOpensLevelSelect()
		{
			StartMenu();
			OpenWorld1();
			PlayLevel("W1L1");
			ShootTarget("Sergeant");
			Host.Do("wait 5");
			string screen = Host.Screen();
			Assert.Contains("[SuccessTitle] Mission Accomplished!", screen);
			Assert.Contains("[SuccessReward] 1000", screen);
			Assert.Contains("[NextButtonText] Next", screen);
			Assert.Equal(3, KeychainPrefs.GetInt("Stars4LvlW1L1", 0));
			int best = KeychainPrefs.GetInt("bestHS4LvlW1L1", 0);
			Assert.True(best > 0);
			Assert.Contains("[SuccessScore] " + best, screen);
			Assert.Equal(1000, Coins());

			// Next leads to level select, which now shows W1L2's target.
			Host.Do("click NextButton");
			Host.Do("wait 3");
			Assert.Contains("[W1L2Target] Colonel Fang", Host.Screen());
		}

		[Fact]
		public void BestScoreIsKeptOnlyWhenHigherAndCashOnlyOnFirstClear()
		{
			StartMenu();
			OpenWorld1();
			PlayLevel("W1L1");
			ShootTarget("Sergeant");
			Host.Do("wait 5");
			int best = KeychainPrefs.GetInt("bestHS4LvlW1L1", 0);

			Host.Do("click RetryButton");
			Host.Do("wait 3");
			// Easy mode is ticked for the replay. The second clear does not beat the first, so the
			// best score stays and no second 1000 coins are paid.
			Host.Do("click EasyCheckbox");
			Play();
			Host.Do("wait 3");
			ShootTarget("Sergeant");
			Host.Do("wait 5");
			Assert.Contains("[SuccessHighScore] " + best, Host.Screen());
			Assert.Equal(best, KeychainPrefs.GetInt("bestHS4LvlW1L1", 0));
			Assert.Equal(3, KeychainPrefs.GetInt("Stars4LvlW1L1", 0));
			Assert.Equal(1000, Coins());
		}

		[Fact]
		public void ShootingTheKittenFailsAndRetryReplaysTheLevel()
		{
			StartMenu();
			OpenWorld1();
			PlayLevel("W1L1");
			ShootTarget("Kitten");
			Host.Do("wait 5");
			string screen = Host.Screen();
			Assert.Contains("[FailReason] Killed an innocent!", screen);
			Assert.Contains("[FailHint] Shoot before he spots you: a shot that misses spooks everyone.", screen);
			Assert.Equal(0, KeychainPrefs.GetInt("Stars4LvlW1L1", 0));
			Assert.Equal(0, Coins());

			// Retry goes back to the mission info rather than straight into the level.
			Host.Do("click FailRetryButton");
			Host.Do("wait 3");
			Assert.Contains("[InfoTarget] Sergeant Barkley", Host.Screen());
			Play();
			ShootTarget("Sergeant");
			Host.Do("wait 5");
			Assert.Contains("[SuccessTitle] Mission Accomplished!", Host.Screen());
		}

		[Fact]
		public void AMissedShotLetsTheTargetEscapeAndMenuGoesBackToLevelSelect()
		{
			StartMenu();
			OpenWorld1();
			PlayLevel("W1L1");
			// Aims at a point 3 units below the origin, which hits nothing; after the miss the
			// target escapes within 6 seconds.
			AimAt(new Vector3(0f, -3f, 0f));
			Host.Do("click FireButton");
			Host.Do("wait 6");
			Assert.Contains("[FailReason] Target Escaped!", Host.Screen());
			Host.Do("wait 2");
			Host.Do("click FailMenuButton");
			Host.Do("wait 3");
			Assert.Contains("[W1L1New] NEW MISSION", Host.Screen());
		}

		[Fact]
		public void EliteLevelFailsWhenItsTimeRunsOut()
		{
			StartMenu();
			// One star on W1L1 makes PlayLevel open the elite version, with its 20-second limit.
			KeychainPrefs.SetInt("Stars4LvlW1L1", 1);
			OpenWorld1();
			PlayLevel("W1L1");
			Host.Do("wait 1");
			// After 1 second the timer reads 19.x, and 23 more seconds takes it past the limit.
			Assert.Contains("[TimeLeft] 19.", Host.Screen());
			Host.Do("wait 23");
			Assert.Contains("[FailReason] You Ran out of Time", Host.Screen());
			Assert.Equal(0, KeychainPrefs.GetInt("Stars4LvlW1L1Elite", 0));
		}

		// ---- daily rewards ----

		[Fact]
		public void DailyBirdOnTheDaysLevelPaysItsCash()
		{
			DateTime today = DateTime.UtcNow;
			// The time server answers with today's time, so the daily bird falls on today.
			LocalServer time = StartWithNetworkTime(today);
			KeychainPrefs.SetInt("Stars4LvlW1L1", 1);
			AwaitTime(time);
			TapThroughSplash();
			Assert.Contains("[Title] Daily Reward!", Host.Screen());
			Host.Do("click OkButton");
			Host.Do("click MapButton");
			Host.Do("wait 1");
			Assert.Contains("[World1DailyBird] Daily bird!", Host.Screen());
			Host.Do("click World1Button");
			Host.Do("wait 1");
			Assert.Contains("[W1L1DailyReward] Daily reward: shoot the bird!", Host.Screen());

			PlayLevel("W1L1");
			Assert.Contains("[LevelName] Sergeant Barkley", Host.Screen());
			ShootTarget("DailyRewardBird");
			Host.Do("wait 4");
			string screen = Host.Screen();
			Assert.Contains("[BirdReward] 2000", screen);
			Assert.Equal(2000, Coins());
			// The day of the claim is saved as its day of the year.
			Assert.Equal(today.DayOfYear, KeychainPrefs.GetInt("dayOfLastDailyBird", -1));
		}

		[Fact]
		public void DailyKatnipIsGivenOnALaterLaunchOncePerDay()
		{
			// as on a phone, the menu is up before the time answer is in
			LocalServer time = StartWithNetworkTime(DateTime.UtcNow, replyAfterMs: 1000);
			KeychainPrefs.SetInt("1StRuN", 1);
			TapThroughSplash();
			Assert.Contains("[Title] Daily Katnip!", Host.Screen());
			Host.Do("click OkButton");
			// The 1 Katnip the player starts with, plus today's gift.
			Assert.Equal(2, InventoryManager.GetConsumableCount(InventoryManager.ComsumableType.Focusin));
			AwaitTime(time);
			// Quitting and resetting the statics act as closing the app. The second launch gets
			// the time before the menu shows and must not offer the gift again on the same day.
			Application.Quit();
			ResetLaunchStatics();
			AwaitTime(StartWithNetworkTime(DateTime.UtcNow, keepSaves: true));
			TapThroughSplash();
			Assert.DoesNotContain("Daily Katnip!", Host.Screen());
			Assert.Equal(2, InventoryManager.GetConsumableCount(InventoryManager.ComsumableType.Focusin));
		}

		/// <summary>
		/// A gift is offered only with network time and a last claim on an earlier day; it is
		/// withheld when there is no server or when the last claim was today.
		/// </summary>
		[Theory]
		[InlineData(true, 0, false)]
		[InlineData(true, 1, true)]
		[InlineData(false, 1, false)]
		public void DailyRewardsFollowTheNetworkDay(bool networkTime, int daysSinceLastClaim, bool offered)
		{
			DateTime now = DateTime.UtcNow;
			LocalServer time = networkTime ? StartWithNetworkTime(now) : null;
			if (!networkTime)
			{
				Host.Start("MainMenu");
			}
			KeychainPrefs.SetInt("1StRuN", 1);
			// Stored as the day of the year, the same form the daily bird key uses.
			KeychainPrefs.SetInt("dayOfLastDailyCatnip", now.AddDays(-daysSinceLastClaim).DayOfYear);
			if (time != null)
			{
				AwaitTime(time);
			}
			TapThroughSplash();
			Assert.Equal(offered, Host.Screen().Contains("Daily Katnip!"));
		}

		// ---- slow motion ----

		[Fact]
		public void KatnipSlowsTimeForItsDuration()
		{
			StartMenu();
			OpenWorld1();
			PlayLevel("W1L1");
			float music = SoundManager.instance.musicSource.volume;
			Host.Do("click FocusButton");
			Assert.Contains("[Title] Katnip", Host.Screen());
			Host.Do("click OkButton");
			// Katnip slows time to 0.35 and drops the music to 0.05. SlowMoTime reads 4.x right
			// afterwards, and after 5.5 seconds of waiting both timeScale and the music volume are
			// back.
			Assert.Equal(0.35f, Time.timeScale, 3);
			Assert.Equal(0, InventoryManager.GetConsumableCount(InventoryManager.ComsumableType.Focusin));
			Assert.Contains("[KatnipCount] 0", Host.Screen());
			Assert.Contains("[SlowMoTime] 4.", Host.Screen());
			Assert.Equal(0.05f, SoundManager.instance.musicSource.volume, 3);
			Host.Do("wait 5.5");
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(music, SoundManager.instance.musicSource.volume, 3);

			// none left: the store opens instead
			Host.Do("click FocusButton");
			Assert.Contains("[StoreTitle] Store", Host.Screen());
			Assert.Equal(0f, Time.timeScale);
		}

		// ---- quiz and video gallery ----

		[Fact]
		public void QuizAnswerPaysAndUnlocksItsVideo()
		{
			StartMenu();
			OpenWorld1();
			PlayLevel("W1L1");
			// Shooting the informant before the sergeant brings up the quiz after the clear.
			ShootTarget("Informant");
			Host.Do("wait 1.3");
			ShootTarget("Sergeant");
			Host.Do("wait 4");
			Assert.Contains("[QuizQuestion] Which studio made the informant's web series?", Host.Screen());
			Host.Do("click Answer2");
			Assert.Contains("[QuizResult] Correct!", Host.Screen());
			// 1000 for the clear plus 2000 for the correct answer.
			Assert.Equal(1000 + 2000, Coins());
			Host.Do("click QuizContinue");
			Host.Do("wait 3");

			Host.Do("click VideosButton");
			Host.Do("click Clip1");
			// The gallery clip opens the video's address and marks it as seen under TpmVid1NotNew.
			Assert.Equal(Videos.tpmVid1Name, EngineHost.LastOpenedUrl);
			Assert.Equal(1, KeychainPrefs.GetInt("TpmVid1NotNew", 0));
		}

		[Fact]
		public void QuizRewardIsPaidAfterTheGameWasUnloadedDuringItsVideo()
		{
			StartMenu();
			OpenWorld1();
			PlayLevel("W1L1");
			ShootTarget("Informant");
			Host.Do("wait 1.3");
			ShootTarget("Sergeant");
			Host.Do("wait 4");
			Host.Do("click QuizVideo");
			Assert.Equal(Videos.tpmVid1Name, EngineHost.LastOpenedUrl);
			int coins = Coins();

			// The app closes while the video is open. The next launch with saves kept finds the
			// pending quiz and pays its 2000 coins.
			Application.Quit();
			ResetLaunchStatics();
			Host.Start("MainMenu", keepSaves: true);
			TapThroughSplash();
			Assert.Contains("[Title] Quiz Reward", Host.Screen());
			Host.Do("click OkButton");
			Assert.Equal(coins + 2000, Coins());
			// The recovery key is removed once the reward is paid, so it is given only once.
			Assert.False(KeychainPrefs.HasKey(TPMQuiz.RECOVER_QUIZ));
		}

		// ---- portrait select ----

		[Fact]
		public void PortraitChoiceIsSaved()
		{
			StartMenu();
			Host.Do("click MapButton");
			Host.Do("wait 1");
			Host.Do("click CatSelectButton");
			Assert.Contains("[PortraitTitle] Pick Your Assassin", Host.Screen());
			Host.Do("click ContestPortrait");
			Assert.Equal(GameConfig.CONTEST_PORTRAIT, KeychainPrefs.GetString(GameConfig.PORTRAIT_KEY));
			Host.Do("click DefaultPortrait");
			Assert.Equal(GameConfig.DEFAULT_PORTRAIT, KeychainPrefs.GetString(GameConfig.PORTRAIT_KEY));
		}

		// ---- tutorial and fire-on-press ----

		[Fact]
		public void TutorialRunsOnFirstPlayAndSetsFireOnPress()
		{
			StartMenu();
			OpenWorld1();
			Host.Do("click MissionW1L1");
			Host.Do("click PlayButton");
			Host.Do("wait 4");
			Assert.Contains("[TutorialText] Tilt Device To Aim", Host.Screen());
			// Time stays at 0 while the tutorial shows.
			Assert.Equal(0f, Time.timeScale);
			Host.Do("click TutorialTap");
			Host.Do("click TutorialTap");
			Host.Do("click TutorialTap");
			// After three taps the tutorial offers a choice, and the fourth tap takes the option
			// that sets fire-on-press.
			Assert.Contains("[TutorialChoice]", Host.Screen());
			Host.Do("click TutorialTap");
			Assert.DoesNotContain("Tutorial", Host.Screen());
			Assert.Equal(1, KeychainPrefs.GetInt("TutSeen", 0));
			Assert.Equal(1, KeychainPrefs.GetInt("UseOnPress", 0));
			// The choice is applied to the fire button itself, which now fires on press.
			UIButtonMessage fire = EngineHost.FindAnyByName("FireButton", true).GetComponent<UIButtonMessage>();
			Assert.Equal(UIButtonMessage.Trigger.OnPress, fire.trigger);
			Host.Do("wait 5");
			Assert.Contains("[FocusButtonText] Katnip", Host.Screen());

			Host.Do("click PauseButton");
			// Retrying from the pause menu does not show the tutorial again, since TutSeen is 1.
			Host.Do("click PauseRetryButton");
			Host.Do("wait 4");
			Assert.DoesNotContain("Tutorial", Host.Screen());
		}

		// ---- recalibrate aim, pause ----

		[Fact]
		public void PauseStopsTimeAndRecalibrateCentersTheAim()
		{
			StartMenu();
			OpenWorld1();
			PlayLevel("W1L1");
			// Holding this tilt for 1.5 seconds moves the crosshair up and to the right and brings
			// up the recalibrate prompt.
			EngineHost.Acceleration = new Vector3(0.3f, 0.6f, -0.75f);
			Host.Do("wait 1.5");
			Assert.Contains("[RecalibratePromptText] Recalibrate?", Host.Screen());
			Vector3 tilted = CrosshairOnScreen();
			Assert.True(tilted.x > 700f && tilted.y >= 719f);

			Host.Do("click PauseButton");
			Assert.Contains("[PauseTitle] Paused", Host.Screen());
			Assert.Equal(0f, Time.timeScale);
			Host.Do("click PauseRecalibrate");
			Assert.Contains("[Title] Recalibrate", Host.Screen());
			Host.Do("click OkButton");
			Host.Do("click ResumeButton");
			Host.Do("wait 1");
			Assert.Equal(1f, Time.timeScale);
			Assert.DoesNotContain("PauseTitle", Host.Screen());
			Vector3 held = CrosshairOnScreen();
			// After recalibrating, the same tilt counts as centred, so the crosshair sits within 5
			// pixels of (640, 360).
			Assert.InRange(held.x, 635f, 645f);
			Assert.InRange(held.y, 355f, 365f);
			Assert.DoesNotContain("Recalibrate?", Host.Screen());
		}

		// ---- credits and web links ----

		[Fact]
		public void CreditsLinksOpenTheirPages()
		{
			StartMenu();
			Host.Do("click CreditsButton");
			Assert.Contains("[CreditsText]", Host.Screen());
			Host.Do("click FacebookLink");
			Assert.Equal((string)GameConfig.fbLink, EngineHost.LastOpenedUrl);
			Host.Do("click TwitterLink");
			Assert.Equal((string)GameConfig.twLink, EngineHost.LastOpenedUrl);
			Host.Do("click PartnerButton");
			Host.Do("click PartnerSite");
			Assert.Equal("http://partner-studio.example/", EngineHost.LastOpenedUrl);
			Host.Do("click CloseCredits");
			Assert.DoesNotContain("CreditsText", Host.Screen());
		}

		// ---- store ----

		[Fact]
		public void StoreListsTheProductsAndSellsKatnip()
		{
			StartMenu();
			InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Coins, 2000, InventoryManager.TransactionType.Earned);
			OpenWorld1();
			Host.Do("click StoreButton");
			string store = Host.Screen();
			Assert.Contains("[StoreTitle] Store", store);
			Assert.Contains("[Name] Sniper Rifle", store);
			Assert.Contains("[Name] Silenced Sniper", store);
			Assert.Contains("[Buy] EQUIPPED", store);
			// Exactly one line of the screen must be the Silenced label.
			Assert.Single(store.Split('\n'), line => line.Trim() == "[Silenced] Silenced");
			Assert.NotNull(EngineHost.FindAnyByName("Product_KatnipPack", true));

			// The Katnip pack costs 1500 coins (2000 down to 500) and adds 3 to the 1 the player
			// starts with.
			Host.Do("click Product_KatnipPack");
			Assert.Equal(500, Coins());
			Assert.Equal(1 + 3, InventoryManager.GetConsumableCount(InventoryManager.ComsumableType.Focusin));
			Host.Do("click Product_SilencedSniper");
			// 500 coins is too little for the silenced sniper, so the cash dialog shows and the
			// gun stays locked.
			Assert.Contains("[Title] Need more cash!", Host.Screen());
			Assert.Equal(0, KeychainPrefs.GetInt("SilencedSniper", 0));
		}

		// ---- the player's moves ----

		static int Coins()
		{
			return InventoryManager.GetConsumableCount(InventoryManager.ComsumableType.Coins);
		}

		static void StartMenu()
		{
			Host.Start("MainMenu");
			TapThroughSplash();
		}

		/// <summary>
		/// The 1.5 seconds lets the splash come up before the tap that dismisses it; the half
		/// second afterwards lets the menu open.
		/// </summary>
		static void TapThroughSplash()
		{
			Host.Do("wait 1.5");
			Host.Do("tap");
			Host.Do("wait 0.5");
		}

		static void OpenWorld1()
		{
			Host.Do("click MapButton");
			Host.Do("wait 1");
			Host.Do("click World1Button");
			Host.Do("wait 1");
		}

		/// <summary>From the world map: the mission's info, then play.</summary>
		static void PlayLevel(string levelKey)
		{
			Host.Do("click Mission" + levelKey);
			Play();
		}

		/// <summary>Play on the mission info, the tutorial if it shows, the countdown.</summary>
		static void Play()
		{
			// The 4-second wait lets the level load before the tutorial check, and four taps take
			// the tutorial to its end.
			Host.Do("click PlayButton");
			Host.Do("wait 4");
			if (Host.Screen().Contains("[TutorialText]"))
			{
				for (int i = 0; i < 4; i++)
				{
					Host.Do("click TutorialTap");
				}
			}
			WaitForGo();
		}

		/// <summary>Until the countdown is over and the gun is live (the katnip button shows).</summary>
		static void WaitForGo()
		{
			// Steps one frame at a time, up to 600 frames, so the test carries on in the frame
			// where the button appears; the assert fails if the countdown never ends.
			for (int i = 0; i < 600 && EngineHost.FindAnyByName("FocusButton", true) == null; i++)
			{
				EngineHost.Frame();
			}
			Assert.NotNull(EngineHost.FindAnyByName("FocusButton", true));
		}

		/// <summary>Aims at the target (its body) and fires.</summary>
		static void ShootTarget(string name)
		{
			GameObject target = EngineHost.FindAnyByName(name, true);
			Assert.NotNull(target);
			// A Func is passed so the target's position is read again each frame, which follows a
			// target that moves.
			AimAt(() => target.transform.position);
			Host.Do("click FireButton");
		}

		static void AimAt(Vector3 point)
		{
			AimAt(() => point);
		}

		/// <summary>Tilts the device until the crosshair is on the point, then holds the device still.</summary>
		static void AimAt(Func<Vector3> point)
		{
			// Each frame compares the point's screen position with the crosshair's and tilts
			// toward it by 1/150 of the pixel gap on each axis, clamped to ±0.4: a 30-pixel gap
			// tilts 0.2 and a 300-pixel gap tilts 0.4. It stops when both gaps are under 4 pixels
			// or after 300 frames, then levels the device so the crosshair holds still.
			for (int i = 0; i < 300; i++)
			{
				Vector3 want = Camera.main.WorldToScreenPoint(point());
				Vector3 have = CrosshairOnScreen();
				float dx = want.x - have.x, dy = want.y - have.y;
				if (Mathf.Abs(dx) < 4f && Mathf.Abs(dy) < 4f)
				{
					break;
				}
				EngineHost.Acceleration = new Vector3(Mathf.Clamp(dx / 150f, -0.4f, 0.4f), Mathf.Clamp(dy / 150f, -0.4f, 0.4f), -1f);
				EngineHost.Frame();
			}
			EngineHost.Acceleration = new Vector3(0f, 0f, -1f);
		}

		static Vector3 CrosshairOnScreen()
		{
			GameObject crosshair = EngineHost.FindAnyByName("Crosshair", true);
			// The crosshair is drawn by the UI, so its screen point comes from the Gun's uiCamera
			// rather than Camera.main.
			return crosshair.GetComponent<Gun>().uiCamera.WorldToScreenPoint(crosshair.transform.position);
		}

		/// <summary>
		/// Starts the game with its network-time address (GAME_TIME_URL) pointed at a server on
		/// 127.0.0.1 that answers with the given time, replyAfterMs after the request came.
		/// </summary>
		LocalServer StartWithNetworkTime(DateTime now, bool keepSaves = false, int replyAfterMs = 0)
		{
			// Whole seconds since the Unix epoch, truncated, which is the body returned for /time:
			// a time 86400 seconds after the epoch gives "86400".
			string seconds = ((long)(now - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds).ToString();
			LocalServer server = new LocalServer(new Dictionary<string, string> { { "/time", seconds } }, replyAfterMs);
			servers.Add(server);
			// Set before Host.Start, so the launch reads this server's address.
			Environment.SetEnvironmentVariable("GAME_TIME_URL", server.Url + "/time");
			Host.Start("MainMenu", keepSaves);
			return server;
		}

		/// <summary>The phone has the network time before the menu opens (the request went out in the splash's first frame).</summary>
		static void AwaitTime(LocalServer server)
		{
			// Polls every 10 ms, for about 5 seconds at most, until the server has answered a
			// request. It then sleeps 500 ms more so the game can take the answer in before the
			// test goes on.
			for (int i = 0; i < 500 && server.Answered == 0; i++)
			{
				Thread.Sleep(10);
			}
			Assert.True(server.Answered > 0, "no time request");
			Thread.Sleep(500);
		}
	}
}
