/*
 * Keeps lifetime play totals in KeychainPrefs and reports them, put into ranges, as one analytics
 * event. Coins, rubies and elapsed time build up in memory and are added to the stored totals only
 * by SynchronizeStats, which runs on app pause and before each lifetime event. Meters, score,
 * games and goods are written to storage at once by their increment methods. On resume the
 * in-memory counters and clock restart, so time spent in the background is never counted.
 */
using System.Collections.Generic;
using UnityEngine;

//Lifetime metrics to report on app resumed
public class LifetimeStatsTracker : MonoBehaviour
{
	private const string TIME_PLAYED_KEY = "LifetimeStatsTracker_TimePlayed";
	private const string EARNED_COINS_KEY = "LifetimeStatsTracker_EarnedCoins";
	private const string EARNED_RUBIES_KEY = "LifetimeStatsTracker_EarnedRubies";
	
	private const string METERS_PLAYED_KEY = "LifetimeStatsTracker_MetersPlayed";
	private const string SCORE_PLAYED_KEY = "LifetimeStatsTracker_ScorePlayed";
	private const string GAMES_PLAYED_KEY = "LifetimeStatsTracker_GamesPlayed";
	
	private const string GOODS_PURCHASED_KEY = "LifetimeStatsTracker_GoodsPurchased";
	
	public static LifetimeStatsTracker instance;
	
	private float initialLaunchTime = 0;
	
	private int earnedCoins = 0;
	private int earnedRubies = 0;

	#region Metrics Buckets
	
	/// <summary>
	/// Ascending thresholds passed to StatsTracking.ToRange so that raw totals are reported as
	/// ranges; minutes for time played, counts for the others.
	/// </summary>
	private static int[] TIME_PLAYED_RANGES = new int[] {2, 5, 10, 20, 30, 60, 120, 180, 240, 300, 500, 750, 1000, 1500, 2000};
	private static int[] EARNED_COINS_RANGES = new int[] {50, 100, 200, 300, 400, 500, 750, 1000, 1500, 2500, 5000, 10000, 20000, 30000, 40000, 50000, 100000, 200000, 300000, 400000, 500000, 750000, 1000000};
	private static int[] GAMES_PLAYED_RANGES = new int[] {5, 10, 25, 50, 100, 150, 200, 250, 300, 400, 500, 750, 1000, 1500, 2000};
	private static int[] GOODS_PURCHASED_RANGES = new int[] { 0, 2, 5, 10, 15, 20, 25, 50, 100, 150, 200, 250, 300, 400, 500 };
	private static int[] EARNED_RUBIES_RANGES = new int[] {0, 1, 2, 3, 4, 5, 10, 15, 20, 25, 30, 35, 40, 50, 60, 70, 80, 90, 100, 150, 200, 250, 300, 400, 500 };


	#endregion

	void Awake()
	{
		initialLaunchTime = Time.realtimeSinceStartup;
		instance = this;
		// Keeps this object alive across scene loads, so the in-memory session counters survive
		// level changes.
		DontDestroyOnLoad(this);
	}
	
	void OnApplicationPause(bool paused)
	{
		// On pause the session is added to the stored totals; on resume the counters and clock
		// restart, so the background gap is left out of the played time.
		if(paused)
			SynchronizeStats ();
		else
			ResetTrackingVariables ();
	}
	
	private void ResetTrackingVariables()
	{
		initialLaunchTime = Time.realtimeSinceStartup;
		earnedCoins = 0;
		earnedRubies = 0;
	}
	
	public void SynchronizeStats()
	{
		// Elapsed seconds since the last sync or resume. Example: 120 s stored plus 30 s this
		// session stores 150.
		float currentTime = Mathf.Abs(Time.realtimeSinceStartup - initialLaunchTime);
		float previousTIme = KeychainPrefs.GetFloat(TIME_PLAYED_KEY, 0);
		KeychainPrefs.SetFloat(TIME_PLAYED_KEY, currentTime + previousTIme);
		
		int previousCoins = KeychainPrefs.GetInt(EARNED_COINS_KEY, 0);
		KeychainPrefs.SetInt(EARNED_COINS_KEY, earnedCoins + previousCoins);

		int previousRubies = KeychainPrefs.GetInt(EARNED_RUBIES_KEY, 0);
		KeychainPrefs.SetInt(EARNED_RUBIES_KEY, earnedRubies + previousRubies);
		
		// Clearing after the merge keeps a second call from adding the same coins, rubies or
		// seconds again.
		ResetTrackingVariables();
	}
	
	public int GetCoinsEarned()
	{
		return KeychainPrefs.GetInt(EARNED_COINS_KEY, 0);
	}
	
	public void IncrementEarnedCoins(int amount)
	{
		earnedCoins += amount;
	}

	public void IncrementEarnedRubies(int amount)
	{
		earnedRubies += amount;
	}

	public int GetMetersPlayed()
	{
		// Adds 1 to the stored value, so this returns 1 before anything is recorded.
		// GetScorePlayed and GetGamesPlayed do the same.
		return KeychainPrefs.GetInt(METERS_PLAYED_KEY, 0) + 1;
	}
	
	public int GetScorePlayed()
	{
		return KeychainPrefs.GetInt(SCORE_PLAYED_KEY, 0) + 1;
	}
	
	public void IncrementMetersPlayed(int m)
	{
		int originalValue = KeychainPrefs.GetInt(METERS_PLAYED_KEY, 0);
		// Unlike coins and rubies, this goes to storage at once and needs no SynchronizeStats.
		KeychainPrefs.SetInt(METERS_PLAYED_KEY, originalValue + m);
	}
	
	public void IncrementScorePlayed(int m)
	{
		int originalValue = KeychainPrefs.GetInt(SCORE_PLAYED_KEY, 0);
		KeychainPrefs.SetInt(SCORE_PLAYED_KEY, originalValue + m);
	}
	
	public int GetGamesPlayed()
	{
		return KeychainPrefs.GetInt(GAMES_PLAYED_KEY, 0) + 1;
	}
	
	public void IncrementGamesPlayed()
	{
		int originalValue = KeychainPrefs.GetInt(GAMES_PLAYED_KEY, 0);
		KeychainPrefs.SetInt(GAMES_PLAYED_KEY, originalValue + 1);
	}
	
	public void IncrementGoodsPurchased()
	{
		int originalValue = KeychainPrefs.GetInt(GOODS_PURCHASED_KEY, 0);
		KeychainPrefs.SetInt(GOODS_PURCHASED_KEY, originalValue + 1);
	}

	public void LogLifetimeEvent(string eventName, bool earned)
	{
		// Syncs first so the totals read below include the current session.
		SynchronizeStats();

		// Stored seconds become whole minutes. Example: 170 s is 2.83 minutes, which rounds to 3.
		int timePlayedInMinutes = (int) Mathf.Round(KeychainPrefs.GetFloat(TIME_PLAYED_KEY, 0) / 60); //keep it in minutes
		int coinsCollected = KeychainPrefs.GetInt(EARNED_COINS_KEY, 0);
		int gamesPlayed = KeychainPrefs.GetInt(GAMES_PLAYED_KEY, 0);
		int goodsPurchased = KeychainPrefs.GetInt(GOODS_PURCHASED_KEY, 0);
		int ruibesCollected = KeychainPrefs.GetInt (EARNED_RUBIES_KEY, 0);

		// Meters and score are stored but not sent here; "Earned" carries the bool as "True" or
		// "False".
		Dictionary<string, string> data = new Dictionary<string, string>
		{
			{"MinutesPlayed", StatsTracking.ToRange(timePlayedInMinutes, TIME_PLAYED_RANGES) },
			{"CoinsCollected", StatsTracking.ToRange(coinsCollected, EARNED_COINS_RANGES) },
			{"RubiesCollected", StatsTracking.ToRange(ruibesCollected, EARNED_RUBIES_RANGES)}, 
			{"GamesPlayed", StatsTracking.ToRange(gamesPlayed, GAMES_PLAYED_RANGES)},
			{"GoodsPurchased", StatsTracking.ToRange(goodsPurchased, GOODS_PURCHASED_RANGES)},
			{"Earned", earned.ToString() }
		};

		StatsTracking.logEvent(eventName, data);
	}
}
