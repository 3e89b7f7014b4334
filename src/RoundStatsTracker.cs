using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class used to keep track of the status of the game that has just played.
/// It will report some aspects of the gameplay to analytics.
/// </summary>
public class RoundStatsTracker : MonoBehaviour
{
	private float roundTime = 0;
	private float lastTimeStart = 0;
	private int coinsCollected = 0;
	private int rubiesCollected = 0;
	
	public static RoundStatsTracker instance;
	
	#region Metrics Buckets
	
	private static int[] DISTANCE_RANGE = new int[] {500, 1000, 2000, 3000, 4000, 5000, 6000, 7000, 8000, 9000, 10000};
	private static int[] SCORE_RANGE = new int[] {100, 200, 300, 400, 500, 750, 1000, 1500, 2000, 3000, 4000, 5000, 6000, 7000, 8000, 9000, 10000};
	private static int[] TIME_RANGE = new int[] {30, 60, 90, 120, 150, 180, 210, 240, 270, 300, 330, 390, 420, 450, 480, 510, 540, 570, 600}; //seg
	private static int[] COINS_RANGE = new int[] {50, 100, 150, 200, 250, 300, 350, 400, 450, 500};
	private static int[] RUBIES_RANGE = new int[] {1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 15, 20};
	#endregion
	
	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(this);
	}
	
	/// <summary>
	/// Time in the background does not count: the time played so far is added on pausing, and the
	/// clock starts again on resuming.
	/// </summary>
	void OnApplicationPause(bool paused)
	{
		if(paused)
		{
			roundTime += Mathf.Abs(Time.realtimeSinceStartup - lastTimeStart);
		}
		else
		{
			lastTimeStart = Time.realtimeSinceStartup;
		}
	}
	
	public void StartNewGame ()
	{
		lastTimeStart = Time.realtimeSinceStartup;
		roundTime = 0;
		coinsCollected = 0;
		rubiesCollected = 0;
	}
	
	public void FinishedGame (int score, int distance, int missionsFinished)
	{
		// Adds the time since the last start or resume; the value is truncated to whole seconds
		// for its range.
		roundTime += Mathf.Abs(Time.realtimeSinceStartup - lastTimeStart);

		Dictionary<string, string> data = new Dictionary<string, string>
		{
			{"Distance", StatsTracking.ToRange(distance, DISTANCE_RANGE) },
			{"Score", StatsTracking.ToRange(score, SCORE_RANGE) },
			{"Time", StatsTracking.ToRange((int) roundTime, TIME_RANGE) },
			{ "Coins", StatsTracking.ToRange(coinsCollected, COINS_RANGE) },
			{ "Rubies", StatsTracking.ToRange(rubiesCollected, RUBIES_RANGE) },
			{ "Missions", missionsFinished.ToString() }
		};

		StatsTracking.logEvent("GamePlayed", data);
	}

	public void IncrementEarnedCoins(int coinCount)
	{
		coinsCollected += coinCount;
	}

	public void IncrementEarnedRubies(int count)
	{
		rubiesCollected += count;
	}
}
