/*
 * Holds the game's tunable values as static members. Most are CloudSetting, CloudList or
 * CloudDiceRoll objects, each built from a literal value or a list of pairs plus a string key, and
 * a few are plain fields. The methods at the end read them: two return coin rolls, and three
 * choose between a "curr" flag and another source depending on whether the Android app version
 * equals currentVersion. Static initialisers run in textual order the first time the class is
 * used. Any of the three flag methods also triggers FLU.Platform's static constructor and a Java
 * call.
 */
using System.Collections.Generic;

/// <summary>
/// All members are static, so the class is only used by name. coinsOnEnemyRoll, just below, has
/// five pairs whose first numbers sum to 100 (30+40+20+8+2) and whose second values are 0, 1, 2, 3
/// and 10.
/// </summary>
public class GameParameters
{
	//Bear
	public static CloudDiceRoll<int> coinsOnEnemyRoll = new CloudDiceRoll<int>("coinsOnEnemyRoll")
	{
		{30, 0},
		{40, 1},
		{20, 2},
		{8, 3},
		{2, 10}
	};
	
	/// <summary>
	/// Unlike the wrapped values around it, this is a plain float with no key string, as are the
	/// percentDmg fields further down.
	/// </summary>
	public static float baseCritChance = 0.02f;
	/// <summary>
	/// Each key string here matches its field name, with two exceptions further down:
	/// baseProbabilityOfRhinoPerWave uses a different key, and sessionMEnabled's key starts with a
	/// capital S.
	/// </summary>
	public static CloudSetting<int>	bearStartHealth = new CloudSetting<int>(20, "bearStartHealth");
	public static CloudSetting<int> truckBearStartHealth = new CloudSetting<int>(200, "truckBearStartHealth");
	public static CloudSetting<int> damageAmount = new CloudSetting<int>(3, "damageAmount");
	/// <summary>
	/// Paired with maxSpeed on the next line; the literals span 1 to 3.
	/// </summary>
	public static CloudSetting<float> minSpeed = new CloudSetting<float>(1f, "minSpeed");
	public static CloudSetting<float> maxSpeed = new CloudSetting<float>(3f, "maxSpeed");
	public static CloudSetting<int> hitsToKillBear = new CloudSetting<int>(3, "hitsToKillBear");
	
	/// <summary>
	/// Counterpart of maxBearSpeedShitty on the next line, with a literal of 9.0 against 6.5.
	/// </summary>
	public static CloudSetting<float> maxBearSpeed = new CloudSetting<float>(9.0f, "maxBearSpeed");
	public static CloudSetting<float> maxBearSpeedShitty = new CloudSetting<float>(6.5f, "maxBearSpeedShitty");
	public static CloudSetting<float> chanceOfBearOnRoad = new CloudSetting<float>(.20f, "chanceOfBearOnRoad");
	public static CloudSetting<int> wavesToReduceSpeedInc = new CloudSetting<int>(10, "wavesToReduceSpeedInc");
	public static CloudSetting<float> perWaveSpeedInc = new CloudSetting<float>(.30f, "perWaveSpeedInc");
	/// <summary>
	/// The literal is half of perWaveSpeedInc's (0.15 against 0.30); wavesToReduceSpeedInc sits
	/// alongside both with 10.
	/// </summary>
	public static CloudSetting<float> perWaveSpeedIncLateLevels = new CloudSetting<float>(.15f, "perWaveSpeedIncLateLevels");
	public static CloudSetting<int> startBearsPerWave = new CloudSetting<int>(2, "startBearsPerWave");
	public static CloudSetting<int> wavesBeforeIncrease = new CloudSetting<int>(1, "wavesBeforeIncrease");
	/// <summary>
	/// The literal 100 is fifty times startBearsPerWave's 2.
	/// </summary>
	public static CloudSetting<int> maxBearsPerWave = new CloudSetting<int>(100, "maxBearsPerWave");

	
	/// <summary>
	/// Nine entries in order, six 2s then three 3s, so index 0 gives 2 and index 8 gives 3.
	/// </summary>
	public static CloudList<int> numBearsPerWaveScript = new CloudList<int>(
	new List<int> {
		2, 2, 2, 2, 2, 2, 3, 3, 3
	}, "numBearsPerWaveScript");
	
	
	/// <summary>
	/// Thirty entries that never decrease: ten 3s, five 4s, five 5s, three each of 6, 7 and 8, and
	/// one 9. Index 0 gives 3 and index 29 gives 9.
	/// </summary>
	public static CloudList<int> maxVisibleBearsList = new CloudList<int>(
	new List<int> {
		3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 4, 4, 4, 4, 4, 5, 5, 5, 5, 5, 6, 6, 6, 7, 7, 7, 8, 8, 8, 9
	}, "maxVisibleBearsList");
	
	public static CloudSetting<int> numBearPrefabsShitty = new CloudSetting<int>(7, "numBearPrefabsShitty");
	public static CloudSetting<float> timeForLoneCrateBear = new CloudSetting<float>(1.0f, "timeForLoneCrateBear");
	
	/// <summary>
	/// Three sizes in ascending order, 1 to 3.
	/// </summary>
	public static CloudList<int> bearSpawnGroupSizes = new CloudList<int>(
	new List<int> {
		1, 2, 3
	}, "bearSpawnGroupSizes");
	
	/// <summary>
	/// These three literals (1.0, 0.5 and 0.8) lie in the same 0 to 1 range noted on
	/// chanceOfBearStack, and crash sits at the top.
	/// </summary>
	public static CloudSetting<float> chanceOfExplodeOnCrash = new CloudSetting<float>(1.0f, "chanceOfExplodeOnCrash");
	public static CloudSetting<float> chanceOfExplodeOnJump = new CloudSetting<float>(0.5f, "chanceOfExplodeOnJump");
	public static CloudSetting<float> chanceOfExplodeOnTumble = new CloudSetting<float>(0.8f, "chanceOfExplodeOnTumble");
	
	public static CloudSetting<float> chanceOfBearStack = new CloudSetting<float>(.30f, "chanceOfBearStack"); // chance in 0 - 1 range
	public static CloudSetting<int> maxBearsInStack = new CloudSetting<int>(2, "maxBearsInStack");
	
	/// <summary>
	/// Many int settings here hold only 0 or 1. The three flag methods at the end test theirs with
	/// == 1, so any other number, such as 2, counts as off there.
	/// </summary>
	public static CloudSetting<int> shouldForceNewOutfit = new CloudSetting<int>(1, "shouldForceNewOutfit");
	
	public static CloudSetting<int> bearBasePoints = new CloudSetting<int>(1,"bearBasePoints");
	public static CloudSetting<int> truckPoints = new CloudSetting<int>(10, "truckPoints");
	/// <summary>
	/// Point literals rise from bearBasePoints 1 to truckPoints 10 to bossPoints 100.
	/// </summary>
	public static CloudSetting<int> bossPoints = new CloudSetting<int>(100, "bossPoints");
	public static CloudSetting<float> truckSpeed = new CloudSetting<float>(25f, "truckSpeed");
	public static CloudSetting<int> truckHitPoints = new CloudSetting<int>(9, "truckHitPoints");
	public static CloudSetting<float> comboMultiplier = new CloudSetting<float>(1.0f, "comboMultiplier");

	/// <summary>
	/// Nine mission id strings held in list order.
	/// </summary>
	public static CloudList<string> starterMissions = new CloudList<string>(
	new List<string> {
		"Score25SingleEasy",
		"HitBear10EasySingle", 
		"FinishedGames1EasySingle", 
		"DestroyTruck1EasySingle", 
		"UseNuke", 
		"HitCrate1EasyLifetime",
		"UseTNT",
		"CollectCoins100EasySingle",
		"CriticalHit1EasySingle"
	}, "starterMissions");

	//rhinos & special bear

	public static CloudDiceRoll<int> coinsOnRhinoExplodeRoll = new CloudDiceRoll<int>("coinsOnRhinoExplodeRoll")
	{
	    { 98, 25 },
	    { 2, 50 }
	    };
	
	/// <summary>
	/// coinsOnRhinoExplodeRoll, just above, has two pairs whose first numbers total 100 (98 and 2),
	/// with outcomes 25 and 50.
	/// </summary>
	public static CloudSetting<float> coinsPerRhinoDmgRatio = new CloudSetting<float>(0.1f, "coinsPerRhinoDmgRatio");
	
	public static CloudSetting<float> rhinoHoverTime = new CloudSetting<float>(35f, "rhinoHoverTime");
	/// <summary>
	/// The boss literal, 52, is 17 more than the rhino's 35.
	/// </summary>
	public static CloudSetting<float> bossHoverTime = new CloudSetting<float>(52f, "bossHoverTime");
	
	/// <summary>
	/// The literal 3000 is 150 times bearStartHealth's 20.
	/// </summary>
	public static CloudSetting<int> bossBearHealth = new CloudSetting<int>(3000, "bossBearHealth");
	
	public static CloudSetting<int> showBossBear = new CloudSetting<int>(1, "showBossBear");
	
	public static CloudSetting<float> bossBearDistance = new CloudSetting<float>(5000f, "bossBearDistance");
	
	/// <summary>
	/// Twice the bossBearDistance literal (10000 against 5000).
	/// </summary>
	public static CloudSetting<float> bossBearDistanceAfterDeath = new CloudSetting<float>(10000f, "bossBearDistanceAfterDeath");
	
	public static CloudSetting<int> bossRubiesRewarded = new CloudSetting<int>(1, "bossRubiesRewarded");
	
	/// <summary>
	/// The key "probOfRhinoEvery2ndWave" differs from the field name, so a search by key will not
	/// find this field by its name.
	/// </summary>
	public static CloudSetting<float> baseProbabilityOfRhinoPerWave = new CloudSetting<float>(0.35f, "probOfRhinoEvery2ndWave");
	public static CloudSetting<float> probRhinoIncPerMissedWave = new CloudSetting<float>(0.1f, "probRhinoIncPerMissedWave");
	
	
	/// <summary>
	/// Plain floats, fixed in code unless assigned at runtime; the three literals are 1.0, 0.5 and
	/// 0.3.
	/// </summary>
	public static float percentDmgExplode = 1.0f;
	public static float percentDmgChar = 0.5f;
	public static float percentDmgSwerve = 0.3f;
	
	public static CloudSetting<float> oilSlickDeathProb = new CloudSetting<float>(0.50f, "oilSlickDeathProb");
	
	public static CloudSetting<float> comboTimeLimit = new CloudSetting<float>(1.5f, "comboTimeLimit");
	
	public static CloudSetting<float> baleVehicleDeathProb = new CloudSetting<float>(0.20f, "baleVehicleDeathProb");

	/// <summary>
	/// Five values in equal 0.25 steps from 0 to 1, so index 0 gives 0 and index 4 gives 1.
	/// </summary>
	public static CloudList<float> crateSpawnProbabilitiesPerWave = new CloudList<float>(
	new List<float> {
		0.00f, 0.25f, 0.50f, 0.75f, 1f
	}, "crateSpawnProbabilitiesPerWave");
	
	/// <summary>
	/// Thirteen pairs of a float and an InventoryManager.ComsumableType; the floats run from 0.02
	/// (Bucks) up to 0.3 (Haybale, Wrenches, TNTs).
	/// </summary>
	public static CloudDiceRoll<InventoryManager.ComsumableType> crateContentRoll = new CloudDiceRoll<InventoryManager.ComsumableType>("crateContentRoll")
	{
	    { 0.3f, InventoryManager.ComsumableType.Haybale },
	    { 0.2f, InventoryManager.ComsumableType.Molotovs },
	    { 0.2f, InventoryManager.ComsumableType.Grenades },
	    { 0.1f, InventoryManager.ComsumableType.Bombs },
	    { 0.3f, InventoryManager.ComsumableType.Wrenches },
	    { 0.3f, InventoryManager.ComsumableType.TNTs },
	    { 0.05f, InventoryManager.ComsumableType.Nukes },
	    { 0.1f, InventoryManager.ComsumableType.Mallets },
	    { 0.2f, InventoryManager.ComsumableType.RepairKits },
	    { 0.1f, InventoryManager.ComsumableType.ElecFence },
	    { 0.1f, InventoryManager.ComsumableType.FlameBale },
	    { 0.02f, InventoryManager.ComsumableType.Bucks },
	    { 0.05f, InventoryManager.ComsumableType.NinjaStar }
	    };

    /// <summary>
    /// Fifteen entries keyed by GrenadeManager.GrenadeType, each using a three-argument
    /// CloudSetting with the shared key "weaponsInCrate" and the type's name as a second string.
    /// The collection initializer calls Add, so a duplicate key throws when the class initialises.
    /// Darts and Plunger have entries here but none in crateContentRoll; separate crateWeightDart
    /// and crateWeightPlunger settings appear further down.
    /// </summary>
    public static Dictionary<GrenadeManager.GrenadeType, CloudSetting<int>> weaponsInCrate = new  Dictionary<GrenadeManager.GrenadeType, CloudSetting<int>> {
        { GrenadeManager.GrenadeType.Grenade, new CloudSetting<int>(5, "weaponsInCrate", "Grenade") },
        { GrenadeManager.GrenadeType.Bomb, new CloudSetting<int>(5, "weaponsInCrate", "Bomb") },
        { GrenadeManager.GrenadeType.Haybale, new CloudSetting<int>(10, "weaponsInCrate", "Haybale") },
        { GrenadeManager.GrenadeType.Molotov, new CloudSetting<int>(5, "weaponsInCrate", "Molotov") },
        { GrenadeManager.GrenadeType.Wrench, new CloudSetting<int>(10, "weaponsInCrate", "Wrench") },
        { GrenadeManager.GrenadeType.Nuke, new CloudSetting<int>(1, "weaponsInCrate", "Nuke") },
        { GrenadeManager.GrenadeType.Mallet, new CloudSetting<int>(5, "weaponsInCrate", "Mallet") },
        { GrenadeManager.GrenadeType.RepairKit, new CloudSetting<int>(1, "weaponsInCrate", "RepairKit") },
        { GrenadeManager.GrenadeType.ElecFence, new CloudSetting<int>(5, "weaponsInCrate", "ElecFence") },
        { GrenadeManager.GrenadeType.FlameBale, new CloudSetting<int>(10, "weaponsInCrate", "FlameBale") },
        { GrenadeManager.GrenadeType.TNT, new CloudSetting<int>(25, "weaponsInCrate", "TNT") },
        { GrenadeManager.GrenadeType.Bucks, new CloudSetting<int>(1, "weaponsInCrate", "Bucks") },
        { GrenadeManager.GrenadeType.Darts, new CloudSetting<int>(10, "weaponsInCrate", "Darts") },
        { GrenadeManager.GrenadeType.NinjaStar, new CloudSetting<int>(5, "weaponsInCrate", "NinjaStar") },
        { GrenadeManager.GrenadeType.Plunger, new CloudSetting<int>(20, "weaponsInCrate", "Plunger") }
    };
	
	/// <summary>
	/// Both values here end with '/', so anything appended follows directly after the slash.
	/// </summary>
	public static CloudSetting<string> bearInfoURL = new CloudSetting<string>("http://www.gamestudio.example/bears/rewards/", "bearInfoURL");
	public static CloudSetting<string> bearImgURLBase = new CloudSetting<string>("http://www.gamestudio.example/bears/bear_type/", "bearImgURLBase");
	
	public static CloudSetting<int> earnCoinsButton = new CloudSetting<int>(0, "earnCoinsButton");
	public static CloudSetting<int> offersOverrideIAP = new CloudSetting<int>(0, "offersOverrideIAP");
	// Named values of offersOverrideIAP: 0 buys coins through IAP, 1 sends the player to the offers.
	public enum OffersOverrideIAP { No = 0 }
	/// <summary>
	/// Explicit values pin the ints, so reordering the members does not change what IAP or
	/// OFFERS_CHEAP converts to.
	/// </summary>
	public enum BucksSrc { IAP = 0, OFFERS_CHEAP = 1 }
	
	/// <summary>
	/// One string holding three entries separated by '|', so splitting on that character gives
	/// three names.
	/// </summary>
	public static CloudSetting<string> GPUBlacklist = new CloudSetting<string>("Adreno 220|Adreno 230|POWERVR SGX 535", "GPUBlacklist");
	public static CloudSetting<int> showNoAdsLabel = new CloudSetting<int>(0, "showNoAdsLabel");
	/// <summary>
	/// Int flags that follow the 0-or-1 pattern; only this one starts at 1.
	/// </summary>
	public static CloudSetting<int> enabledBearSanityCheck = new CloudSetting<int>(1, "enabledBearSanityCheck");
	public static CloudSetting<int> enabledBearSanityLogging = new CloudSetting<int>(0, "enabledBearSanityLogging");
	public static CloudSetting<int> enabledNullRefLogging = new CloudSetting<int>(0, "enabledNullRefLogging");
	public static CloudSetting<int> enabledNoBearEmail = new CloudSetting<int>(0, "enabledNoBearEmail");
	public static CloudSetting<int> enabledExLogging = new CloudSetting<int>(0, "enabledExLogging");
	
	public static CloudSetting<int> testMode = new CloudSetting<int>(0, "testMode");
	public static CloudSetting<int> hideAllFB = new CloudSetting<int>(0, "hideAllFB");
	
	public static CloudSetting<int> gemsPerGift = new CloudSetting<int>(1, "gemsPerGift");
	
	/// <summary>
	/// The literal 100 per ruby; bossRubiesRewarded above is 1.
	/// </summary>
	public static CloudSetting<int> coinsPerRuby = new CloudSetting<int>(100, "coinsPerRuby");
	
	/// <summary>
	/// Price suffixes run 2 to 12, then 14, 16, 19, 22, 25 and 50. The prices never fall across
	/// that order, rising from 1 to 100.
	/// </summary>
	public static CloudSetting<int> bearPrice2 = new CloudSetting<int>(1, "bearPrice2");
	public static CloudSetting<int> bearPrice3 = new CloudSetting<int>(5, "bearPrice3");
	public static CloudSetting<int> bearPrice4 = new CloudSetting<int>(5, "bearPrice4");
	public static CloudSetting<int> bearPrice5 = new CloudSetting<int>(5, "bearPrice5");
	
	public static CloudSetting<int> bearPrice6 = new CloudSetting<int>(5, "bearPrice6");
	public static CloudSetting<int> bearPrice7 = new CloudSetting<int>(10, "bearPrice7");
	public static CloudSetting<int> bearPrice8 = new CloudSetting<int>(10, "bearPrice8");
	public static CloudSetting<int> bearPrice9 = new CloudSetting<int>(10, "bearPrice9");
	public static CloudSetting<int> bearPrice10 = new CloudSetting<int>(10, "bearPrice10");
	public static CloudSetting<int> bearPrice11 = new CloudSetting<int>(10, "bearPrice11");
	public static CloudSetting<int> bearPrice12 = new CloudSetting<int>(15, "bearPrice12");
	public static CloudSetting<int> bearPrice14 = new CloudSetting<int>(20, "bearPrice14");
	public static CloudSetting<int> bearPrice16 = new CloudSetting<int>(25, "bearPrice16");
	public static CloudSetting<int> bearPrice19 = new CloudSetting<int>(30, "bearPrice19");
	public static CloudSetting<int> bearPrice22 = new CloudSetting<int>(40, "bearPrice22");
	public static CloudSetting<int> bearPrice25 = new CloudSetting<int>(50, "bearPrice25");
	public static CloudSetting<int> bearPrice50 = new CloudSetting<int>(100, "bearPrice50");
	
	public static CloudSetting<int> bearPricePharaoh = new CloudSetting<int>(50, "bearPricePharaoh");
	public static CloudSetting<int> bearPriceAnubis = new CloudSetting<int>(100, "bearPriceAnubis");
	
	/// <summary>
	/// Mission prices rise 1, 3, 5 from easy to hard.
	/// </summary>
	public static CloudSetting<int> easyMissionPrice = new CloudSetting<int>(1, "easyMissionPrice");
	public static CloudSetting<int> medMissionPrice = new CloudSetting<int>(3, "medMissionPrice");
	public static CloudSetting<int> hardMissionPrice = new CloudSetting<int>(5, "hardMissionPrice");
	
	//gifting
	public static CloudSetting<float> hoursBetweenGifts = new CloudSetting<float>(16f, "hoursBetweenGifts");
	/// <summary>
	/// Gifting flags: validation and gifting start at 1, re-gifting at 0.
	/// </summary>
	public static CloudSetting<int> enableGiftValidation = new CloudSetting<int>(1, "enableGiftValidation");
	public static CloudSetting<int> enableGifting = new CloudSetting<int>(1, "enableGifting");
	public static CloudSetting<int> enableReGifting = new CloudSetting<int>(0, "enableReGifting");
	
	//offerwall
	public static CloudList<string> offerWallOrder = new CloudList<string>(
	new List<string> {
		"flurry",
		"tapjoy",
		"sponsorpay",
		"aarki"
	}, "offerWallOrder");
	/// <summary>
	/// Compared with exact string equality against FLU.Platform.getAppVersion(), so an app version
	/// "1.0" selects the curr* flags while "1.0.1" or "1.00" does not.
	/// </summary>
	public static CloudSetting<string> currentVersion = new CloudSetting<string>("1.0", "currentVersion");
	
	private static CloudSetting<int> sessionMEnabled = new CloudSetting<int>(0, "SessionMEnabled");
	/// <summary>
	/// Read by WebViewEnabled when the app version differs from currentVersion; showEarnCoins plays
	/// the same role for ShowEarnCoins.
	/// </summary>
	private static CloudSetting<int> webViewEnabled = new CloudSetting<int>(0, "webViewEnabled");
	private static CloudSetting<int> showEarnCoins = new CloudSetting<int>(0, "showEarnCoins");
	
	/// <summary>
	/// curr* counterparts, read instead when the app version equals currentVersion.
	/// </summary>
	private static CloudSetting<int> currSessionMEnabled = new CloudSetting<int>(0, "currSessionMEnabled");
	private static CloudSetting<int> currWebViewEnabled = new CloudSetting<int>(0, "currWebViewEnabled");
	private static CloudSetting<int> currShowEarnCoins = new CloudSetting<int>(0, "currShowEarnCoins");
	
	public static CloudSetting<float> weaponStickTime = new CloudSetting<float>(3.0f, "weaponStickTime");
	
	public static CloudSetting<int> egyptPrice = new CloudSetting<int>(99, "egyptPrice");
	
	public static CloudSetting<int> coinStartValue = new CloudSetting<int>(0, "coinStartValue");
	
	/// <summary>
	/// Eleven entries: indices 0 to 2 give 0, and each index n from 3 to 10 gives n, so index 5
	/// gives 5.
	/// </summary>
	public static CloudList<int> comboBonusPoints = new CloudList<int>(
	new List<int> {
		0, 0, 0, 3, 4, 5, 6, 7, 8, 9, 10
	}, "comboBonusPoints");
	
	/// <summary>
	/// Separate float settings for darts and plungers, which are absent from crateContentRoll.
	/// </summary>
	public static CloudSetting<float> crateWeightDart = new CloudSetting<float>(.1f, "crateWeightDart");
	public static CloudSetting<float> crateWeightPlunger = new CloudSetting<float>(.25f, "crateWeightPlunger");
	
	/// <summary>
	/// Its three pairs repeat coinsOnEnemyRoll's first three outcomes, 0 to 2, with 30/40/20 scaled
	/// to .30/.40/.20, and without the 3 and 10 entries.
	/// </summary>
	public static CloudDiceRoll<int> bossBearCoinRoll = new CloudDiceRoll<int>("bossBearCoinRoll")
	{
		{.30f, 0},
		{.40f, 1},
		{.20f, 2}
	};
	
	public static CloudSetting<float> daysBeforeDailyRewardReminder = new CloudSetting<float>(0.95f, "daysBeforeDailyRewardReminder");
	/// <summary>
	/// Reminder literals: 0.95 for the daily reminder and 5.0 for the long-absence one.
	/// </summary>
	public static CloudSetting<float> daysBeforeLongAbsenceReminder = new CloudSetting<float>(5.0f, "daysBeforeLongAbsenceReminder");
	
	public static CloudSetting<int> levelsBeforeAd = new CloudSetting<int>(1, "levelsBeforeAd");
	
	/// <summary>
	/// Amount paired with bucksForConnectEnabled on the next line, which starts at 1.
	/// </summary>
	public static CloudSetting<int> bucksForConnect = new CloudSetting<int>(2000, "bucksForConnect");
	public static CloudSetting<int> bucksForConnectEnabled = new CloudSetting<int>(1, "bucksForConnectEnabled");
	
	public static CloudSetting<int> GAGameAnalyticsEnabled = new CloudSetting<int>(1, "GAGameAnalyticsEnabled");

	/// <summary>
	/// Delegates to coinsOnEnemyRoll.Roll(); the int result follows the roll's int type argument.
	/// </summary>
	public static int GetCoinsOnEnemy()
	{
		return coinsOnEnemyRoll.Roll();
	}

	/// <summary>
	/// Same as GetCoinsOnEnemy, but with the two-pair rhino roll.
	/// </summary>
	public static int GetCoinsOnRhinoExplode() {
		return coinsOnRhinoExplodeRoll.Roll();
	}
	
	/// <summary>
	/// Each call makes a Java call for the app version. On a match it returns currSessionMEnabled
	/// == 1. Otherwise it asks the FetchSettings instance for a bool under "SessionMEnabled",
	/// passing false, which is the same key string as the sessionMEnabled field. The (string) and
	/// (int) casts rely on conversions CloudSetting supplies.
	/// </summary>
	public static bool SessionMEnabled() {	
		if(FLU.Platform.getAppVersion() == (string)currentVersion) {
			if ((int)currSessionMEnabled == 1)
				return true;
			return false;
		}
		bool sessionMEnabled = FetchSettings.GetInstance.GetSetting<bool>(false, "SessionMEnabled");
		return sessionMEnabled;
	}
	
	/// <summary>
	/// Only one flag is consulted: with a matching version and currWebViewEnabled at 0, the result
	/// is false whatever webViewEnabled holds.
	/// </summary>
	public static bool WebViewEnabled() {	
		if(FLU.Platform.getAppVersion() == (string)currentVersion) {
			return (int)currWebViewEnabled == 1;
		}
		return (int)webViewEnabled == 1;
	}
	
	/// <summary>
	/// Mirrors WebViewEnabled using the showEarnCoins and currShowEarnCoins pair.
	/// </summary>
	public static bool ShowEarnCoins() {	
		if(FLU.Platform.getAppVersion() == (string)currentVersion) {
			return (int)currShowEarnCoins == 1;
		}
		return (int)showEarnCoins == 1;
	}
	
	/// <summary>
	/// Although declared after the methods, this is initialised with the other static fields in
	/// textual order, before the class is first used.
	/// </summary>
	public static CloudSetting<int> applovinEnabled = new CloudSetting<int>(0, "applovinEnabled");
	

	
}
