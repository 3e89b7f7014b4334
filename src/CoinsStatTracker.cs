using UnityEngine;

/// <summary>
/// Class used to track performance for number of coins earned
/// per sec while running the truck. It checks how much coins is earned, how
/// much time it took and at the end sends it with a buckets of 10 coins.
/// </summary>
public class CoinsStatTracker : MonoBehaviour
{
	/// <summary>
	/// Reports earned coins per minute in buckets of ten, such as 47 per minute giving "40-49".
	/// </summary>
	private const string CounterName = "CoinsPerMinute";
	private const int CounterMaxIndex = 30;
	
	public static CoinsStatTracker instance;
	
	private float accumulatedTime = 0;
	private float lastTimerStart = 0;
	private int coinsAccumulated = 0;
	
	void Awake()
	{
		instance = this;
	}
	
	public void StartTracking()
	{
		lastTimerStart = Time.realtimeSinceStartup;
		accumulatedTime = 0;
		coinsAccumulated = 0;
	}
	
	public void EndTracking()
	{
		accumulatedTime += Time.realtimeSinceStartup - lastTimerStart;
		float minutesAccumulated = accumulatedTime / 60.0f;
		// Sessions under three minutes of tracked time are not reported.
		if(minutesAccumulated < 3)
			return;
		
		float coinsPerMinute = coinsAccumulated/minutesAccumulated;
		int counterBucket = (int)Mathf.Floor(coinsPerMinute / 10);
		string counterPair = string.Format("{0}-{1}", counterBucket*10, counterBucket*10+9); 
		StatsTracking.logEvent("CoinsPerMinuteReport", CounterName, counterPair);
	}
	
	public void PauseTracking()
	{
		accumulatedTime += Time.realtimeSinceStartup - lastTimerStart;
	}
	
	public void UnpauseTracking()
	{
		lastTimerStart = Time.realtimeSinceStartup;
	}

	public void AddCoins(int count)
	{
		coinsAccumulated += count;
	}
	
	void OnApplicationPause(bool paused)
	{
		if(paused)
		{
			// Backgrounding reports the session so far and starts a new one; a session with no
			// coins is kept running.
			if(coinsAccumulated > 0) //tracking started
			{
				EndTracking();
				StartTracking();
			}
			
			PauseTracking();
		}
		else
		{
			UnpauseTracking();
		}
	}
	
	/// <summary>
	/// Buckets of 25 capped at 10, so 300 per minute gives bucket 10.
	/// </summary>
	int GetFLIPCounterBucket(float coinsPerMinute)
	{
		//Bucket of coinsPerMinute / 25
		int bucket =  (int)Mathf.Floor(coinsPerMinute / 25);	
		if(bucket > 10) bucket = 10;
		
		return bucket;  
	}
}
