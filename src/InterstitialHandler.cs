/*
 * Persistent singleton that gates interstitial ads and credits coins from rewarded videos and
 * offerwalls. Awake counts a launch, starts the ad cooldown clock, selects the ad platform and
 * hooks the reward events. A resume after more than 15 minutes paused counts as another launch.
 * ShouldShowAds combines remote settings, the stored launch count, the cooldown, a no-ads purchase
 * and connectivity. RunAds waits for the interstitial to close, then restarts the cooldown.
 */
using System.Collections;
using UnityEngine;

/**
 * Handles various things with Ads and interstitials, including showing them,
 * deciding whether or not to show them, interacting with BrinerexAdLib, etc.
 */
public class InterstitialHandler : MonoBehaviour
{
	public static InterstitialHandler Instance {
		get { return instance; }
	}
	
	void Awake ()
	{
		instance = this;
		
        IncrementLaunchCount();
		// Starting the clock at launch means no ad passes ShouldShowAds until timeBetweenAds
		// seconds, 120 by default, after Awake.
		lastAdShow = Time.realtimeSinceStartup;
        
		DontDestroyOnLoad(this);
		
		if (GamePlatform.app_platform == "Amazon")
		{
			BrinerexAdLib.SetPlatform(BrinerexAds.Platform.AMAZON);
		}
		else if (GamePlatform.app_platform == "Google")
		{
			BrinerexAdLib.SetPlatform(BrinerexAds.Platform.GOOGLE);
		}
		
		// Both reward sources log which feature paid out, then share the DelayedReward path.
		BrinerexVideoManager.videoCompleted += (int amt) => {
			Yerdy.LogFeatureUse("Video Watched");
			AdsReceivedCurrency(amt);
		};
		
		BrinerexOfferwallManager.earnedCurrency += (int amt) => {
			Yerdy.LogFeatureUse("Offer Completed");
			AdsReceivedCurrency(amt);
		};
	}
	
	void OnApplicationPause (bool paused)
	{
		if (paused)
		{
			lastPause = Time.realtimeSinceStartup;
		}
		else if (lastPause != null)
		{
			// Example: paused at 100 s and resumed at 1000 s gives 900 s, which equals 60*15 and
			// is not greater, so no launch is counted; 901 s would count.
			if (Mathf.Abs(Time.realtimeSinceStartup - (float)lastPause) > 60*15) // 15 minutes
			{
				IncrementLaunchCount();
			}
		}
	}
	
	public bool ShouldShowAds ()
	{
		FetchSettings fetchSettings = FetchSettings.GetInstance;
		
		// Missing settings fall back to enabled true, 2 launches and 120 seconds.
		bool adsEnabled = fetchSettings.GetSetting<bool>(true, SETTINGS_JSON_OBJ, SETTINGS_ADS_ENABLED);
		int launchesBeforeAds = fetchSettings.GetSetting<int>(DEFAULT_REQUIRED_LAUNCHES, SETTINGS_JSON_OBJ, SETTINGS_LAUNCHES_BEFORE_ADS);
		float timeBetweenAds = fetchSettings.GetSetting<float>(DEFAULT_TIME_BETWEEN_ADS, SETTINGS_JSON_OBJ, SETTINGS_TIME_BETWEEN_ADS);
		
		if (!adsEnabled)
		{
			Debug.Log("[InterstitialHandler] Ads not enabled");
			return false;
		}
		
		int launchCount = GetLaunchCount();
		// Needs strictly more launches than required: with the default 2, launches one and two
		// show no ads and the third can.
		if (launchCount <= launchesBeforeAds)
		{
			Debug.Log("[InterstitialHandler] Not enough launches before ads, had "+launchCount+", need "+launchesBeforeAds);
			return false;
		}
		
		// Elapsed seconds since Awake or since the last dismissed ad; for example, a dismissal at
		// 300 s with the default cooldown blocks ads until 420 s.
		if (Mathf.Abs(lastAdShow - Time.realtimeSinceStartup) < timeBetweenAds)
		{
			Debug.Log("[InterstitialHandler] Not enough time since last ad, need "+timeBetweenAds+" is "+Mathf.Abs(lastAdShow - Time.realtimeSinceStartup));
			return false;
		}
		
		// Assumes InventoryManager.instance already exists when this check runs.
		if (InventoryManager.instance.IsNoAdsPurchased())
		{
			Debug.Log("[InterstitialHandler] No ads is purchased");
			return false;
		}

		if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("[InterstitialHandler] No ads cause no internet");
            return false;
        }
		
		return true;
	}
	
	/**
	 * Separated this from ShowAds because Ads must be triggered immediately from user input
	 * But video can run for an unspecified amount of time
	 */
	public IEnumerator RunAds()
	{
		// When ShowInterstitial returns false, lastAdShow is untouched, so the next check can pass
		// straight away.
		if (BrinerexInterstitialManager.ShowInterstitial ())
		{
			bool showing = true;
			// The handler is kept in a local so that exactly this delegate can be removed once the
			// ad closes.
			BrinerexInterstitialManager.InterstitialDismissed dismissed = () => {
				showing = false;
			};
			BrinerexInterstitialManager.interstitialDismissed += dismissed;
			
			// Polls once per frame; the coroutine never finishes if the dismissed event never
			// fires.
			while (showing) {
				yield return null;
			}
			
			BrinerexInterstitialManager.interstitialDismissed -= dismissed;
			// The cooldown is measured from dismissal, not from when the ad appeared.
			lastAdShow = Time.realtimeSinceStartup;
		}
		else
		{
			yield return null;
		}
		
		yield return null;
	}
	
	private void IncrementLaunchCount ()
	{
		// Kept in KeychainPrefs under a fixed key, so the count accumulates across sessions; a
		// missing key reads as 0.
		int launchCount = KeychainPrefs.GetInt(LAUNCH_COUNT_KEY, 0);
		launchCount++;
		KeychainPrefs.SetInt(LAUNCH_COUNT_KEY, launchCount);
	}
	private int GetLaunchCount ()
	{
		return KeychainPrefs.GetInt(LAUNCH_COUNT_KEY, 0);
	} 
	
	void AdsReceivedCurrency (int amount)
	{
		StartCoroutine(DelayedReward(amount));
    }
	
	IEnumerator DelayedReward (int amount)
	{
		// Rewards can arrive before the inventory exists, so this waits frame by frame, then two
		// more frames, before crediting.
		while (InventoryManager.instance == null)
		{
			yield return null;	
		}
		
		for (int i=0; i<2; i++)
		{
			yield return null;
		}

		// The reported amount is credited unchanged as earned coins.
		InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Coins, amount, InventoryManager.TransactionType.Earned, true);
	}
	
	private const string LAUNCH_COUNT_KEY = "InterstitialHandler_LaunchCount";
	
	private const string SETTINGS_JSON_OBJ = "InterstitialSettings";
	private const string SETTINGS_ADS_ENABLED = "enabled";
	private const string SETTINGS_LAUNCHES_BEFORE_ADS = "launchesBeforeAds";
	private const string SETTINGS_TIME_BETWEEN_ADS = "timeBetweenAds";
	
	private const int DEFAULT_REQUIRED_LAUNCHES = 2;
	private const float DEFAULT_TIME_BETWEEN_ADS = 120f;
	
	private static InterstitialHandler instance;
	
	[SerializeField]
	private float lastAdShow;
	/// <summary>
	/// Nullable so that "never paused" differs from a pause at time zero.
	/// </summary>
	private float? lastPause = null;
}
