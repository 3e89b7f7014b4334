/*
 * Adapts the Chartboost SDK as a singleton rewarded-video handler that uses the default location.
 * Awake subscribes to the SDK's interstitial and rewarded-video callbacks once the keys for the
 * current platform check out, and Start logs one ad request to Yerdy. Availability is read from
 * the SDK's cache, a displayed video triggers an immediate re-cache, and a completed video passes
 * its reward to videoCompleted.
 */
using UnityEngine;
using ChartboostSDK;

public class ChartboostVideoHandler : AbstractVideoHandler
{
	private const string NAME_IN_YERDY = "ChartboostVideo";

	public delegate void ChartboostCompletedDelegate(int awarded);
	public static ChartboostCompletedDelegate videoCompleted = null;
	private static ChartboostVideoHandler sharedInstance = null;
	private static bool loggedRequest = false;
	private static bool loggedFill = false;
	/// <summary>
	/// Set true when a rewarded video caches and false when one displays.
	/// </summary>
	private bool videoAvail = false;

	public static ChartboostVideoHandler GetInstance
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
            return true;
        }
    }

    public override bool ApiKeysConfigured
    {
        get
        {
			string appId;
			string appSecret;
			
			// iOS reads the iOS credentials, Google and Amazon share the selected Android ones,
			// and any other platform leaves both null so the check fails.
			switch(BrinerexAds.BrinerexAdsPlatform.currentPlatform)
			{
			case BrinerexAds.Platform.IOS:
				appId = CBSettings.getIOSAppId();
				appSecret = CBSettings.getIOSAppSecret();
				break;
			case BrinerexAds.Platform.GOOGLE:
			case BrinerexAds.Platform.AMAZON:
				appId = CBSettings.getSelectAndroidAppId();
				appSecret = CBSettings.getSelectAndroidAppSecret();
				break;
			default:
				appId = null;
				appSecret = null;
				break;
			}

			// The string "0" is rejected just like a null or empty value for either field.
			return !string.IsNullOrEmpty(appId) && !string.IsNullOrEmpty(appSecret) && appId != "0" && appSecret != "0";
        }
    }

	void Awake()
	{
		Debug.Log("ChartboostVideoHandler.Awake()");
		if (sharedInstance != null)
		{
			Destroy(gameObject);
			return;
		}
		
		DontDestroyOnLoad(gameObject);
		// Registered before the usability check, so the duplicate guard and GetInstance work even
		// when Chartboost is disabled.
		sharedInstance = this;

		if (!this.CanBeUsed)
		{
			Debug.LogWarning("BrinerexAds - Chartboost API keys not configured/not supported on this platform, aborting");
			return;
		}

		// Callbacks are subscribed only when the handler is usable, so an unconfigured handler
		// receives no SDK events through these handlers.
		Chartboost.didFailToLoadInterstitial += didFailToLoadInterstitial;
		Chartboost.didCacheInterstitial += didCacheInterstitial;
		Chartboost.didFailToLoadRewardedVideo += didFailToLoadRewardedVideo;
		Chartboost.didDismissRewardedVideo += didDismissRewardedVideo;
		Chartboost.didCloseRewardedVideo += didCloseRewardedVideo;
		Chartboost.didClickRewardedVideo += didClickRewardedVideo;
		Chartboost.didCacheRewardedVideo += didCacheRewardedVideo;
		Chartboost.shouldDisplayRewardedVideo += shouldDisplayRewardedVideo;
		Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
		Chartboost.didDisplayRewardedVideo += didDisplayRewardedVideo;
	}

	private void Start()
    {
        if (!this.CanBeUsed)
        {
            return;
        }

        if (!loggedRequest && Application.internetReachability != NetworkReachability.NotReachable)
		{
			Debug.Log("ChartboostVideo - Send yerdy log ad request");
			Yerdy.LogAdRequest(NAME_IN_YERDY);
			loggedRequest = true;
		}
	}

    public override void RequestVideo()
    {
		// the cache call is explicitly here to make sure that when the cb asset deletes the video once played, we get a new one
		Debug.Log("ChartboostVideoHandler - cache rewarded video");
		Chartboost.cacheRewardedVideo(CBLocation.Default);
    }
	 
	public override bool HasVideos() 
	{
		this.LogAvailability("Chartboost video available: " + Chartboost.hasRewardedVideo(CBLocation.Default));
        return Chartboost.hasRewardedVideo(CBLocation.Default);
	}

	public override void ShowVideo()
	{
		Chartboost.showRewardedVideo(CBLocation.Default);
    }

	void didFailToLoadRewardedVideo(CBLocation location, CBImpressionError error) 
	{
		Debug.Log(string.Format("ChartboostVideoHandler - didFailToLoadRewardedVideo: {0} at location {1}", error, location));
	}

	void didDismissRewardedVideo(CBLocation location)
	{
		Debug.Log("ChartboostVideoHandler - didDismissRewardedVideo: " + location);
	}
	
	void didCloseRewardedVideo(CBLocation location)
	{
		Debug.Log("ChartboostVideoHandler - didCloseRewardedVideo: " + location);
		
	}

	void didClickRewardedVideo(CBLocation location)
	{
		Debug.Log("ChartboostVideoHandler - didClickRewardedVideo: " + location);
		
	}

	void didCacheRewardedVideo(CBLocation location)
	{
		Debug.Log("ChartboostVideoHandler - didCacheRewardedVideo: " + location);
		// Only the first cache after a logged request is reported as a fill, and only once per
		// process, since both flags are static.
		if (loggedRequest && !loggedFill)
		{
			Yerdy.LogAdFill(NAME_IN_YERDY);
			loggedFill = true;
		}
		this.videoAvail = true;
	}

	bool shouldDisplayRewardedVideo(CBLocation location)
	{
		Debug.Log("ChartboostVideoHandler - shouldDisplayRewardedVideo: " + location);
		// Returning true lets every rewarded video the SDK asks about be displayed.
		return true;
	}
	
	void didCompleteRewardedVideo(CBLocation location, int reward) 
	{
		Debug.Log(string.Format("ChartboostVideoHandler - didCompleteRewardedVideo: reward {0} at location {1}", reward, location));
		// Reward the user for watching the rewarded video
		videoCompleted(reward);
	}
	
	void didDisplayRewardedVideo(CBLocation location) 
	{
		Debug.Log("ChartboostVideoHandler - didDisplayRewardedVideo: " + location);
		this.videoAvail = false;
		// The flag is cleared before re-caching, so it becomes true again only when
		// didCacheRewardedVideo fires.
		this.RequestVideo();
	}

	void didFailToLoadInterstitial(CBLocation location, CBImpressionError error) 
	{
		// The interstitial callbacks only log; this handler shows rewarded videos alone.
		Debug.Log(string.Format("ChartboostVideoHandler - didFailToLoadInterstitial: {0} at location {1}", error, location));	
	}

	void didCacheInterstitial(CBLocation location)
	{
		Debug.Log("ChartboostVideoHandler - didCacheInterstitial: " + location);
	}
}
