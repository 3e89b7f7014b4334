/*
 * Drives AppLovin rewarded interstitials as a singleton video handler. Awake initialises AppLovin
 * and preloads one video, and RequestVideo loads another. onAppLovinEventReceived turns AppLovin's
 * event strings into the videoAvail flag, a one-time Yerdy fill log and rewards passed to
 * videoCompleted. HasVideos only reads that flag, so availability depends on the load and display
 * events arriving.
 */
using UnityEngine;

public class ApplovinVideoHandler : AbstractVideoHandler
{

	private const string NAME_IN_YERDY = "AppLovinVideo";

	public delegate void ApplovinCompletedDelegate(int awarded);
	public static ApplovinCompletedDelegate videoCompleted = null;
	private static ApplovinVideoHandler sharedInstance = null;
	private static bool loggedRequest = false;
	private static bool loggedFill = false;

	public static ApplovinVideoHandler GetInstance
	{
		get
		{
			return sharedInstance;
		}
	}

    public override bool SupportedOnCurrentPlatform
    {
        get
        {
			// Only the iOS and Google platforms count as supported. On any other platform
			// CanBeUsed is false and Awake stops before initialising.
			return BrinerexAds.BrinerexAdsPlatform.currentPlatform == BrinerexAds.Platform.IOS || BrinerexAds.BrinerexAdsPlatform.currentPlatform == BrinerexAds.Platform.GOOGLE;
        }
    }

    public override bool ApiKeysConfigured
    {
        get
        {
            return !string.IsNullOrEmpty(ApiKeys.APPLOVIN_SDK_KEY);
        }
    }

	/// <summary>
	/// Set true by a LOADEDREWARDED event and false after a failed load or a display; HasVideos
	/// returns this value.
	/// </summary>
	private bool videoAvail = false;

	// Use this for initialization
	void Awake()
	{
		Debug.Log("ApplovinVideoHandler.Awake()");
        if (sharedInstance != null)
        {
            Destroy(gameObject);
            return;
        }
		
        DontDestroyOnLoad(gameObject);
        sharedInstance = this;
        
        if (!this.CanBeUsed)
        {
            Debug.LogWarning("BrinerexAds - AppLovin keys not configured/not support on this platform");
            return;
        }

		Debug.Log("Initialize AppLovin for videos");
		Debug.Log("ApplovinVideoHandler.Awake() - pre-load video interstitial");
		AppLovinInitialization.EnsureInitialized();
		AppLovin.LoadRewardedInterstitial();
	}

	private void Start()
    {
        if (!this.CanBeUsed)
        {
            return;
        }

        if (!loggedRequest && Application.internetReachability != NetworkReachability.NotReachable)
		{
			Debug.Log("AppLovinVideo - Send yerdy log ad request");
			Yerdy.LogAdRequest(NAME_IN_YERDY);
			loggedRequest = true;
		}
	}

    public override void RequestVideo()
    {
		Debug.Log("AppLovingVideoHandler - load rewarded interstitial");
		AppLovin.LoadRewardedInterstitial();
    }
	 
	public override bool HasVideos() 
	{
		this.LogAvailability("Applovin video available: " + this.videoAvail);
		return this.videoAvail;
	}

	public override void ShowVideo()
	{
		AppLovin.ShowRewardedInterstitial();
	}

	void onAppLovinEventReceived(string ev)
	{
		Debug.Log("ApplovinVideoHandler - received applovin event: " + ev);
		// Exact matches are tested before the Contains check, so a plain REWARDAPPROVED only logs,
		// while the longer REWARDAPPROVEDINFO event falls through to the reward branch.
		if (ev.Equals("LOADEDREWARDED"))
		{
			Debug.Log("ApplovinVideoHandler - applovin interstitial loaded");
			if (loggedRequest && !loggedFill)
			{
				Yerdy.LogAdFill(NAME_IN_YERDY);
				loggedFill = true;
			}
			this.videoAvail = true;
		}
		else if (ev.Equals("LOADFAILED"))
		{
			Debug.Log("ApplovinVideoHandler - applovin interstitial load failed");
			this.videoAvail = false;
		}
		else if (ev.Equals("DISPLAYEDINTER"))
		{
			Debug.Log("ApplovinVideoHandler - displayed applovin interstitial");
			// A shown video is used up, so availability stays false until the next LOADEDREWARDED
			// event.
			this.videoAvail = false;
		}
		else if (ev.Equals("REWARDAPPROVED"))
		{
			Debug.Log("ApplovinVideoHandler - reward check says reward approved");
		}
		else if (ev.Contains("REWARDAPPROVEDINFO"))
		{
			char[] delimiters = { '|' };
			string[] tokens = ev.Split(delimiters);
			// The event is split on '|' and the second token is parsed with the invariant culture,
			// so '.' is the decimal separator on any device locale. For example,
			// REWARDAPPROVEDINFO|2.7 parses as 2.7, and the cast to int truncates it to 2.
			double awarded = double.Parse(tokens[1], System.Globalization.CultureInfo.InvariantCulture);
			videoCompleted((int)awarded);
		}
		else if (ev.Equals("REWARDOVERQUOTA"))
		{
			Debug.Log("ApplovinVideoHandler - reward check says user over daily quote");
		}
		else if (ev.Equals("REWARDREJECTED"))
		{
			Debug.Log("ApplovinVideoHandler - reward check rejected the reward");
		}
		else if (ev.Equals("REWARDTIMEOUT"))
		{
			Debug.Log("ApplovinVideoHandler - reward check timed out");
		}
	}
}
