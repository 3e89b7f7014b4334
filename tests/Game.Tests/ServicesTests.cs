/*
 * The tests drive the game through Host, which starts a scene, runs scripted "wait", "tap",
 * "click", "key" and "pause" commands and reads the screen text. They check results in
 * KeychainPrefs and PlayerPrefs and in lists the services record, such as logged events, shown
 * dialogs and scheduled notifications. A test that needs remote data first calls Serve, which
 * starts a LocalServer and points the settings, prices, time and error-report addresses at it.
 * Dispose undoes all of that after each test. Recorded lists are cleared just before the step
 * under test, so only that step's entries are counted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The shared services (purchases, ads, video, offerwall, promo messages, SessionM, Facebook,
	/// leaderboards, notifications, remote settings, error reports) through their stand-ins.
	/// </summary>
	public class ServicesTests : IDisposable
	{
		/// <summary>
		/// Holds the last server Serve started, so Dispose can close it; a second Serve in one test
		/// overwrites it, which is why tests dispose the first server themselves before serving
		/// again.
		/// </summary>
		LocalServer server;

		/// <summary>The game's remote addresses point at a server on this machine with these answers.</summary>
		LocalServer Serve(string settings = "{}", string prices = null, string time = null)
		{
			// LocalServer matches on the path alone, without the query, so "/stats/blob.php" also
			// answers the report address that ends in "?fmt=xml".
			Dictionary<string, string> answers = new Dictionary<string, string>
			{
				{ "/settings", settings },
				{ "/stats/blob.php", "<ok/>" },
			};
			// Without prices or time, those paths get a 404 with "not found", though the
			// environment variables below still point at them.
			if (prices != null) answers["/prices"] = prices;
			if (time != null) answers["/time"] = time;
			server = new LocalServer(answers);
			// These are set only after the LocalServer is constructed, since its Url carries the
			// free port it picked.
			Environment.SetEnvironmentVariable("GAME_SETTINGS_URL", server.Url + "/settings");
			Environment.SetEnvironmentVariable("GAME_PRICES_URL", server.Url + "/prices");
			Environment.SetEnvironmentVariable("GAME_TIME_URL", server.Url + "/time");
			// The report address is a static field rather than an environment variable, so it is
			// assigned directly and reset in Dispose.
			PushError.serviceURL = server.Url + "/stats/blob.php?fmt=xml";
			return server;
		}

		/// <summary>
		/// xUnit makes a new instance for each test and calls Dispose after it, so every test
		/// starts with the variables cleared and the URLs below at their fixed values.
		/// </summary>
		public void Dispose()
		{
			Environment.SetEnvironmentVariable("GAME_SETTINGS_URL", null);
			Environment.SetEnvironmentVariable("GAME_PRICES_URL", null);
			Environment.SetEnvironmentVariable("GAME_TIME_URL", null);
			GameConstants.SETTINGS_URL = "YOUR_SETTINGS_URL";
			GameConstants.PRICES_URL = "YOUR_PRICES_URL";
			GameConstants.TIME_URL = "YOUR_TIME_URL";
			PushError.serviceURL = "http://services.stats.example/stats/blob.php?fmt=xml";
			// Null when the test never called Serve.
			if (server != null) server.Dispose();
		}

		/// <summary>
		/// Lets the game run in step with real time, so that web requests to the local server (which
		/// take real time) are answered within the game time waited.
		/// </summary>
		static void WaitReal(float seconds)
		{
			// Each step sleeps 100 ms of real time and then advances the game by 0.1 s, so
			// WaitReal(0.5f) runs about five steps and gives the server half a second to answer.
			for (float t = 0; t < seconds; t += 0.1f)
			{
				System.Threading.Thread.Sleep(100);
				Host.Do("wait 0.1");
			}
		}

		static int Coins()
		{
			// Read through KeychainPrefs, so it also sees writes still held by batch mode (see the
			// keychain test).
			return KeychainPrefs.GetInt("Coins");
		}

		/// <summary>Splash, round started, the store opened from the HUD's coin button.</summary>
		static void OpenStore()
		{
			// After 1.5 s the splash shows its tap prompt (see SplashTests), and the tap dismisses
			// it; the 3 s wait lets the round's HUD appear before its coin button is clicked.
			Host.Do("wait 1.5");
			Host.Do("tap");
			Host.Click("PlayButton");
			Host.Do("wait 3");
			Host.Click("BuyCoinsButton");
			Assert.Contains("10 Rubies", Host.Screen());
		}

		static void AssertNoPendingPurchase()
		{
			// None of these keys may remain once a purchase has finished, whether or not it was
			// paid.
			Assert.False(KeychainPrefs.HasKey("OPK"));
			Assert.False(KeychainPrefs.HasKey("ORK"));
			Assert.False(KeychainPrefs.HasKey("OSDK"));
		}

		// ---- jobs ----

		[Fact]
		public void PurchaseThatIsNotPaidChangesNothing()
		{
			// SimulateNextPurchaseSucceeds is not called here, so the click is expected to pay
			// nothing and leave no keys behind.
			Host.Start();
			OpenStore();
			int coins = Coins();
			Host.Click("IAPButton1");
			Host.Do("wait 1");
			Assert.Equal(coins, Coins());
			Assert.Equal(0, KeychainPrefs.GetInt("Bucks"));
			AssertNoPendingPurchase();
		}

		[Fact]
		public void PaidPurchaseIsVerifiedConsumedAndAddedOnce()
		{
			// A fresh 2048-bit key replaces googlePublicKey2, so the game checks the signature
			// made below against it; the finally block puts the old key back even if an assertion
			// fails.
			using (RSA key = RSA.Create(2048))
			{
				string publicKey = GameConstants.googlePublicKey2;
				// The public key is given in base64 SubjectPublicKeyInfo form.
				GameConstants.googlePublicKey2 = Convert.ToBase64String(key.ExportSubjectPublicKeyInfo());
				try
				{
					Host.Start();
					OpenStore();
					int coins = Coins();
					string json = "{\"orderId\":\"GPA.1\",\"productId\":\"rubies_1\",\"purchaseState\":0,\"purchaseToken\":\"t1\"}";
					// The signature covers the exact UTF-8 bytes of json, using SHA-1 with PKCS#1
					// v1.5 padding; the same json string is handed to the purchase, so
					// verification must succeed.
					byte[] signature = key.SignData(Encoding.UTF8.GetBytes(json), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
					GoogleIAB.SimulateNextPurchaseSucceeds(json, Convert.ToBase64String(signature));
					FlurryAndroid.loggedEvents.Clear();

					Host.Click("IAPButton1");
					Host.Do("wait 2");
					// rubies_1 adds 10 Bucks and no coins. The empty ownedPurchases shows the
					// purchase was consumed, so it cannot be added a second time.
					Assert.Equal(10, KeychainPrefs.GetInt("Bucks"));
					Assert.Equal(coins, Coins());
					AssertNoPendingPurchase();
					Assert.Contains(FlurryAndroid.loggedEvents, e => e.name == "IAP Purchase");
					Assert.Empty(GoogleIAB.ownedPurchases);
				}
				finally
				{
					GameConstants.googlePublicKey2 = publicKey;
				}
			}
		}

		[Fact]
		public void PromoMessageOnTheSplashIsShownAndItsRewardPaid()
		{
			Host.Start();
			// Going by the asserts below, CurrencyDict(2, 50) pays 2 Bucks and 50 coins once the
			// splash is tapped away.
			Yerdy.SimulateMessage("default", YerdyHandler.CurrencyDict(2, 50));
			Host.Do("wait 1.5");
			Host.Do("tap");
			Assert.Equal(50, Coins());
			Assert.Equal(2, KeychainPrefs.GetInt("Bucks"));
			Assert.False(YerdyHandler.Instance.IsMessageAvailable());
			Assert.DoesNotContain("Tap to Continue", Host.Screen());
		}

		[Fact]
		public void NotificationsAreScheduledWhenTheAppGoesToTheBackground()
		{
			// The remote settings supply the long-absence text, and a time answer is served.
			Serve(settings: "{\"LocalNotifications\": {\"longAbsenceMessage\": \"Come back!\"}}", time: "2026-12-13T12:00:00Z");
			Host.Start();
			WaitReal(0.5f);
			Host.Do("tap");
			Host.Click("PlayButton");
			Host.Do("wait 2");
			// Clears anything scheduled earlier, so only what the pause schedules is compared.
			AndroidNotificationBinding.PurgeNotifications();
			Host.Do("pause");
			// the long-absence reminder with the remote text, and no test notification
			Assert.Equal(new[] { "Come back!" }, AndroidNotificationBinding.scheduled.Select(n => n.alertBody));
		}

		[Fact]
		public void ServicesOfTheSplashLiveOnWhenTheSniperGameLoadsALevel()
		{
			// "MainMenu" starts the other game; after the mission loads, MainMenuDemo is gone, but
			// the test expects notifications, PushError and GamingServicesManager still to work.
			Serve(time: "2026-12-13T12:00:00Z");
			Host.Start("MainMenu");
			Host.Do("wait 1.5");
			Host.Do("tap");
			Host.Do("wait 1");
			Host.Click("MapButton");
			Host.Do("wait 1");
			Host.Click("World1Button");
			Host.Do("wait 1");
			Host.Click("MissionW1L1");
			Host.Click("PlayButton");
			Host.Do("wait 4");
			Assert.Null(UnityEngine.Object.FindObjectOfType<MainMenuDemo>());
			AndroidNotificationBinding.PurgeNotifications();
			Host.Do("pause");
			Assert.NotEmpty(AndroidNotificationBinding.scheduled);
			Assert.True(PushError.instance != null);
			Assert.True(GamingServicesManager.instance != null);
		}

		[Fact]
		public void RemoteSettingsAndPricesAreFetchedAndKept()
		{
			Serve(settings: "{\"coinsPerRuby\": 250}",
				prices: "{\"products\": {\"CoinsIAP1\": {\"priceString\": \"$1.99\", \"totalAmount\": 900}}}");
			Host.Start();
			WaitReal(0.5f);
			Assert.Equal(250, (int)GameParameters.coinsPerRuby);
			Assert.Equal("$1.99", FetchPrices.GetProdNameToPrice["CoinsIAP1"].priceString);
			// The raw settings JSON is saved under FetchedSettingsJson; the restart in the
			// cloud-setting test relies on this saved copy.
			Assert.Contains("250", KeychainPrefs.GetString("FetchedSettingsJson"));
		}

		[Fact]
		public void AnalyticsSessionStartsWithTheFirstEvent()
		{
			// apiKey is nulled first, so the final assertion proves the game set it during this
			// run; TakeDamage(100000) ends the round and produces events.
			FlurryAndroid.apiKey = null;
			FlurryAndroid.loggedEvents.Clear();
			Host.Start();
			Host.Do("wait 1.5");
			Host.Do("tap");
			Host.Click("PlayButton");
			Host.Do("wait 2");
			Truck.instance.TakeDamage(100000);
			Host.Do("wait 4");
			Assert.NotEmpty(FlurryAndroid.loggedEvents);
			Assert.Equal(GameConstants.FLURRY_KEY(), FlurryAndroid.apiKey);
		}

		[Fact]
		public void ErrorReportIsPostedToTheReportService()
		{
			LocalServer reports = Serve();
			Host.Start();
			PushError.instance.PushErrorMessage("bear left the road", false);
			WaitReal(0.5f);
			// Single requires exactly one request to the report path.
			KeyValuePair<string, string> report = reports.Requests.Single(r => r.Key.StartsWith("/stats/blob.php"));
			Assert.Contains("fmt=xml", report.Key);
			// The body is form-encoded, so the message's spaces arrive as '+'.
			Assert.Contains("nobears=bear+left+the+road", report.Value);
		}

		[Fact]
		public void InterstitialIsShownBeforeTheNextRoundAndPlayGoesOn()
		{
			// With zero launches and zero time between ads, the first chance after a round may
			// show an interstitial.
			Serve(settings: "{\"InterstitialSettings\": {\"launchesBeforeAds\": 0, \"timeBetweenAds\": 0}}");
			Host.Start();
			WaitReal(0.5f);
			Host.Do("wait 1");
			Host.Do("tap");
			Host.Click("PlayButton");
			// 60 s of game time lets the round end by itself.
			Host.Do("wait 60");
			Assert.True(GameController.instance.isGameOverState);
			// The count is taken at game over, so shown + 1 means exactly one interstitial between
			// Continue and the next round.
			int shown = MoPubAndroid.interstitialsShown;

			Host.Click("ContinueButton");
			Host.Do("wait 1");
			Host.Click("BigPlayButton");
			Host.Do("wait 1");
			Assert.Equal(shown + 1, MoPubAndroid.interstitialsShown);
			Assert.False(GameController.instance.isGameOverState);
			Assert.Contains("HudTop", Host.Screen());
		}

		[Fact]
		public void RoundScoreGoesToTheLeaderboardOnAnAmazonBuild()
		{
			// Switched to the Amazon platform for this test only; the finally block restores
			// Google.
			GamePlatform.app_platform = GameConstants.PLATFORM_AMAZON;
			try
			{
				Host.Start();
				Host.Do("wait 1.5");
				Host.Do("tap");
				Host.Click("PlayButton");
				// Cleared after Play, so Single below counts only this round's submission, which
				// must equal the best-ever score.
				GameCircle.submittedScores.Clear();
				Host.Do("wait 60");
				Assert.True(GameController.instance.isGameOverState);
				Assert.Single(GameCircle.submittedScores);
				Assert.Equal(KeychainPrefs.GetInt("scoreBestEverPoints"), GameCircle.submittedScores[0].Value);
				int overlays = GameCircle.leaderboardsOverlayShown;
				Host.Click("TrophiesButton");
				Assert.Equal(overlays + 1, GameCircle.leaderboardsOverlayShown);
			}
			finally
			{
				GamePlatform.app_platform = GameConstants.PLATFORM_GOOGLE;
			}
		}

		[Fact]
		public void HighScoreIsSharedOnFacebookAfterLoggingIn()
		{
			Host.Start();
			Host.Do("wait 1.5");
			Host.Do("tap");
			Host.Click("PlayButton");
			Host.Do("wait 60");
			FacebookAndroid.shownDialogs.Clear();
			// Nulled so that a value found later must have come from this share.
			Facebook.instance.score = null;

			// with no network the login fails: not connected, nothing shared
			EngineHost.InternetReachability = NetworkReachability.NotReachable;
			Host.Click("ShareButton");
			Host.Do("wait 0.5");
			Assert.False(SocialManager.instance.IsConnectedToFB());
			Assert.Equal(0, KeychainPrefs.GetInt("fbCnctd", 0));
			Assert.Empty(FacebookAndroid.shownDialogs);

			// With the network back, the same button logs in, stores fbCnctd as 1 and shares
			// through exactly one "feed" dialog.
			EngineHost.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Host.Click("ShareButton");
			Host.Do("wait 0.5");
			Assert.True(SocialManager.instance.IsConnectedToFB());
			Assert.Equal(1, KeychainPrefs.GetInt("fbCnctd"));
			Assert.Equal(Facebook.instance.userName, SocialManager.instance.myFbName);
			Assert.Equal("feed", Assert.Single(FacebookAndroid.shownDialogs).Key);
			Assert.Equal(KeychainPrefs.GetInt("scoreBestEverPoints"), Facebook.instance.score);
		}

		[Fact]
		public void RubyGiftsFromFriendsAreAcceptedAndRequestsAnswered()
		{
			// Request data takes the form "KIND,uid,name"; requests is cleared first, so the pause
			// menu counts exactly these two.
			const string giver = "100000000000002", asker = "100000000000003";
			Facebook.instance.requests.Clear();
			string gift = Facebook.instance.SimulateIncomingRequest(giver, "SENT_GEMS," + giver + ",Gina");
			string ask = Facebook.instance.SimulateIncomingRequest(asker, "REQUEST_GEMS," + asker + ",Artie");
			Host.Start();
			Host.Do("wait 1.5");
			Host.Do("tap");
			Host.Click("PlayButton");
			Host.Do("wait 2");
			Host.Click("PauseButton");
			Host.Click("FacebookConnectButton"); // log in
			Host.Click("ResumeButton");
			Host.Do("wait 1");
			Host.Click("PauseButton"); // the pause menu checks for requests
			Assert.Contains("[GiftsCount] 2", Host.Screen());

			Host.Click("GiftsButton");
			Assert.Contains("Gina gave you a ruby!", Host.Screen());
			Assert.Contains("Artie asks you for a ruby!", Host.Screen());
			int rubies = KeychainPrefs.GetInt("Bucks");
			// Clicking the gift's row and then OK adds one ruby and removes that request.
			Host.Do("click " + RowOf("Gina gave you a ruby!"));
			Host.Click("OkButton");
			Host.Do("wait 1");
			Assert.Equal(rubies + 1, KeychainPrefs.GetInt("Bucks"));
			Assert.DoesNotContain(Facebook.instance.requests, r => r.id == gift);
			Assert.DoesNotContain("Gina gave you a ruby!", Host.Screen());

			FacebookAndroid.shownDialogs.Clear();
			Host.Do("click " + RowOf("Artie asks you for a ruby!"));
			Host.Do("wait 1");
			// Answering the ask sends exactly one dialog to the asker with REPLY_GEMS data. The
			// test expects the ask to be removed and a request with the same data to be recorded
			// for the asker.
			Dictionary<string, string> sent = Assert.Single(FacebookAndroid.shownDialogs).Value;
			Assert.Equal(asker, sent["to"]);
			Assert.StartsWith("REPLY_GEMS,", sent["data"]);
			Assert.DoesNotContain(Facebook.instance.requests, r => r.id == ask);
			Assert.Contains(Facebook.instance.requests, r => r.recipientUid == asker && r.data == sent["data"]);
			Assert.DoesNotContain("Artie asks you for a ruby!", Host.Screen());
			Assert.False(Dialog.Instance.IsShowing());
		}

		/// <summary>The gifting row whose text is shown.</summary>
		static string RowOf(string text)
		{
			// Single throws if no active label, or more than one, shows the text; the label's
			// parent is the clickable row.
			UILabel label = UnityEngine.Object.FindObjectsOfType<UILabel>().Single(l => l.gameObject.activeInHierarchy && l.text == text);
			return label.transform.parent.name;
		}

		[Fact]
		public void SessionMActionsAreLoggedAndThePortalOpensOnlyWhenTheRemoteSettingEnablesIt()
		{
			// Without Serve there is no SessionMEnabled setting, so the action is not logged.
			Host.Start();
			SessionM.GetInstance().loggedActions.Clear();
			SessionMHandler.Instance.LogAction(SessionMHandler.PLAY_LEVEL);
			Assert.Empty(SessionM.GetInstance().loggedActions);

			Serve(settings: "{\"SessionMEnabled\": true}");
			Host.Start();
			WaitReal(0.5f);
			Assert.True(SessionMHandler.SessionMActive);
			Assert.Equal(1, KeychainPrefs.GetInt("SessionMEligibleKey"));
			SessionMHandler.Instance.LogAction(SessionMHandler.PLAY_LEVEL);
			// A batched KILLED_BIRD with count 2 is expected to be logged only on its second call,
			// as the next two asserts show.
			SessionMHandler.Instance.LogAction(new SessionMHandler.BatchedAction(SessionMHandler.KILLED_BIRD, 2));
			Assert.Equal(new[] { SessionMHandler.PLAY_LEVEL }, SessionM.GetInstance().loggedActions);
			SessionMHandler.Instance.LogAction(new SessionMHandler.BatchedAction(SessionMHandler.KILLED_BIRD, 2));
			Assert.Equal(new[] { SessionMHandler.PLAY_LEVEL, SessionMHandler.KILLED_BIRD }, SessionM.GetInstance().loggedActions);

			// Restarting into the other game's menu, the SessionM button is expected to present
			// the portal.
			Host.Start("MainMenu");
			WaitReal(0.5f);
			Host.Do("tap");
			Host.Do("wait 1");
			SessionM.GetInstance().presentedActivities.Clear();
			Host.Do("click SessionMButton");
			Assert.Contains(ActivityType._PORTAL, SessionM.GetInstance().presentedActivities);
		}

		/// <summary>The sniper game's main menu, its free-cash dialog open.</summary>
		static void OpenFreeCash()
		{
			Host.Start("MainMenu");
			Host.Do("wait 1.5");
			Host.Do("tap");
			Host.Do("wait 1");
			// OpenFreeCash's final click opens the free-cash dialog, where the video and offer
			// buttons below are found.
			Host.Click("OfferwallButton");
		}

		[Fact]
		public void RewardedVideoPaysItsRewardInCoins()
		{
			OpenFreeCash();
			int coins = Coins();
			Yerdy.featureUses.Clear();
			Host.Click("OfferwallVideo");
			Host.Do("wait 1");
			// A watched video pays 10 coins and records the "Video Watched" feature use.
			Assert.Equal(coins + 10, Coins());
			Assert.Contains("Video Watched", Yerdy.featureUses);
		}

		[Fact]
		public void OfferwallOpensTheFirstNetworkAndEarnsNothing()
		{
			OpenFreeCash();
			int coins = Coins();
			int shown = TapjoyPlugin.offerwallsShown;
			Host.Click("OfferwallOffers");
			Host.Do("wait 1");
			// Exactly one Tapjoy offerwall opens, is recorded as last shown, and pays no coins.
			Assert.Equal(shown + 1, TapjoyPlugin.offerwallsShown);
			Assert.Equal("Tapjoy", PlayerPrefs.GetString("BrinerexOfferwallManager.LastShown"));
			Assert.Equal(coins, Coins());
		}

		// ---- rules the jobs rest on ----

		[Fact]
		public void KeychainBatchHoldsWritesUntilItEndsAndSavedValuesSurviveARestart()
		{
			Host.Start();
			// Writes made before batch mode reach PlayerPrefs at once, as the PlayerPrefs value of
			// 1 at the next check shows.
			KeychainPrefs.SetInt("kept", 1);
			KeychainPrefs.SetString("gone", "x");
			KeychainPrefs.EnterBatchMode();
			KeychainPrefs.SetInt("kept", 2);
			KeychainPrefs.DeleteKey("gone");
			// During batch mode, KeychainPrefs reads see the held writes, while PlayerPrefs still
			// has the old values.
			Assert.Equal(2, KeychainPrefs.GetInt("kept"));
			Assert.False(KeychainPrefs.HasKey("gone"));
			Assert.Equal(1, PlayerPrefs.GetInt("kept"));
			Assert.True(PlayerPrefs.HasKey("gone"));

			// Save flushes the held writes, yet batch mode stays on: "held" is still missing from
			// PlayerPrefs afterwards.
			KeychainPrefs.Save();
			KeychainPrefs.SetInt("held", 3);
			Assert.Equal(2, PlayerPrefs.GetInt("kept"));
			Assert.False(PlayerPrefs.HasKey("gone"));
			Assert.False(PlayerPrefs.HasKey("held"));

			// After a restart that keeps saves, only the saved writes remain, and a new write
			// reaches PlayerPrefs at once, so batch mode does not carry over.
			Host.Start(keepSaves: true);
			Assert.Equal(2, KeychainPrefs.GetInt("kept"));
			Assert.False(KeychainPrefs.HasKey("gone"));
			Assert.False(KeychainPrefs.HasKey("held"));
			KeychainPrefs.SetInt("held", 3);
			Assert.Equal(3, PlayerPrefs.GetInt("held"));
		}

		[Fact]
		public void CloudSettingGivesItsDefaultUntilAFetchedValueAndKeepsTheLastGoodCopy()
		{
			Host.Start();
			// With no server, the default of 100 applies.
			Assert.Equal(100, (int)GameParameters.coinsPerRuby);

			Serve(settings: "{\"coinsPerRuby\": 250, \"gemsPerGift\": \"lots\"}");
			Host.Start();
			WaitReal(0.5f);
			Assert.Equal(250, (int)GameParameters.coinsPerRuby);
			// "lots" is not a number, so gemsPerGift keeps its default of 1.
			Assert.Equal(1, (int)GameParameters.gemsPerGift);

			// With the server gone, the restart's fetch fails, and the value 250 comes from the
			// copy saved earlier.
			server.Dispose();
			Host.Start(keepSaves: true);
			WaitReal(0.5f);
			Assert.Equal(250, (int)GameParameters.coinsPerRuby);
		}

		[Fact]
		public void DialogButtonsRunTheirOwnCallbackOnceAndDismiss()
		{
			Host.Start();
			Dialog dialog = LoadingScript.GetInstance.quitDialog;
			string ran = "";
			dialog.ShowYesNo("Title", "Body", "Yes", "No", () => ran += "yes", () => ran += "no", true);
			// The time scale is 0 while the dialog shows and goes back to 1 once it is dismissed.
			Assert.Equal(0f, Time.timeScale);
			Host.Do("click NoButton");
			Assert.Equal("no", ran);
			Assert.False(dialog.IsShowing());
			Assert.Equal(1f, Time.timeScale);
			// A dismissed dialog ignores OK, so ran stays "no".
			dialog.OkClicked();
			Assert.Equal("no", ran);

			dialog.ShowOk("Title", "Body", "OK", () => ran += "ok");
			Assert.Null(EngineHost.FindAnyByName("NoButton", true));
			dialog.SetOkEnabled(false);
			// While OK is disabled, OkClicked neither runs the callback nor closes the dialog;
			// "nook" is "no" followed by "ok".
			dialog.OkClicked();
			Assert.True(dialog.IsShowing());
			dialog.SetOkEnabled(true);
			Host.Do("click OkButton");
			Assert.Equal("nook", ran);
			Assert.False(dialog.IsShowing());
		}

		[Fact]
		public void InterstitialsFollowTheEnabledLaunchTimeAndNoAdsRules()
		{
			Host.Start();
			// Without remote settings, a first launch is not enough for ads.
			Assert.False(InterstitialHandler.Instance.ShouldShowAds()); // first launch, default needs 3

			Serve(settings: "{\"InterstitialSettings\": {\"launchesBeforeAds\": 0, \"timeBetweenAds\": 1}}");
			Host.Start();
			WaitReal(0.5f);
			// timeBetweenAds is 1, so ads are refused at first and allowed after one more game
			// second; buying no-ads turns them off again.
			Assert.False(InterstitialHandler.Instance.ShouldShowAds()); // too soon after the last
			Host.Do("wait 1");
			Assert.True(InterstitialHandler.Instance.ShouldShowAds());
			InventoryManager.instance.MarkNoAdsPurchased();
			Assert.False(InterstitialHandler.Instance.ShouldShowAds());

			server.Dispose();
			// enabled false refuses ads even when launches and time are both zero.
			Serve(settings: "{\"InterstitialSettings\": {\"enabled\": false, \"launchesBeforeAds\": 0, \"timeBetweenAds\": 0}}");
			Host.Start();
			WaitReal(0.5f);
			Assert.False(InterstitialHandler.Instance.ShouldShowAds());
		}

		[Theory]
		[InlineData("A,B,C", true, "B", "C,A,B")]
		[InlineData("A,B,C", true, "C", "A,B,C")]
		[InlineData("A,B,C", true, "", "A,B,C")]
		[InlineData("A,B,C", false, "A", "A,B,C")]
		public void AdNetworkOrderStartsAfterTheLastNetworkWithRoundRobin(string order, bool roundRobin, string last, string expected)
		{
			// Traces: order A,B,C with round robin and last B gives C,A,B; last C wraps round to
			// A,B,C; an empty last or round robin off leaves the order as given.
			List<string> given = order.Split(',').ToList();
			Assert.Equal(expected, string.Join(",", BrinerexAdLibUtil.GetOrder(given, roundRobin, last)));
			// GetOrder must not reorder the list passed in.
			Assert.Equal(order, string.Join(",", given));
		}
	}
}
