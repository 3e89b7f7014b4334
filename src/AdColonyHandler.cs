/*
 * Wraps the AdColony SDK as a singleton video handler. Awake configures the SDK and subscribes to
 * its reward and availability events, and Start logs one ad request to Yerdy. The event handlers
 * log the first fill and pass each reward outcome to the static videoCompleted delegate.
 * Availability is queried from the SDK on every call rather than cached.
 */
using UnityEngine;

public class AdColonyHandler : AbstractVideoHandler {

	private const string NAME_IN_YERDY = "AdColonyVideo";

	public delegate void AdColonyCompletedDelegate(int awarded);
	public static AdColonyCompletedDelegate videoCompleted = null;
	private static AdColonyHandler sharedInstance = null;
	/// <summary>
	/// These flags are static, so the Yerdy request and fill are each logged at most once per
	/// process, even across handler instances.
	/// </summary>
	private static bool loggedRequest = false;
	private static bool loggedFill = false;

	public static AdColonyHandler GetInstance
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
            return !string.IsNullOrEmpty(ApiKeys.Instance.AD_COLONY_APP_ID) && !string.IsNullOrEmpty(ApiKeys.Instance.AD_COLONY_ZONE_ID);
        }
    }

	void Awake()
	{
		Debug.Log("AdColonyHandler.Awake()");
		if (sharedInstance != null)
		{
			Destroy(gameObject);
			return;
		}
		
		DontDestroyOnLoad(gameObject);
		// This is set before the usability check, so GetInstance returns the handler even when it
		// has disabled itself.
		sharedInstance = this;

		if (!this.CanBeUsed)
		{
			Debug.LogWarning("BrinerexAds - Not configured/supported... disabling.");
			return;
		}

		Debug.Log("AdColonyHandler.Awake - api key:" + ApiKeys.Instance.AD_COLONY_APP_ID + ", zone id: " + ApiKeys.Instance.AD_COLONY_ZONE_ID);
		AdColony.Configure(BrinerexAds.BrinerexAdsPlatform.getAppVersion(), ApiKeys.Instance.AD_COLONY_APP_ID, ApiKeys.Instance.AD_COLONY_ZONE_ID);
		AdColony.OnV4VCResult += OnV4VCResult;
		AdColony.OnAdAvailabilityChange += OnAdAvailabilityChange;
	}

	void Start ()
	{
        if (!this.CanBeUsed)
        {
            return;
        }

        // If the device is offline at Start, no request is logged. Fill logging also needs
        // loggedRequest, so no fill is logged either.
        if (!loggedRequest && Application.internetReachability != NetworkReachability.NotReachable)
		{
			Debug.Log("AdColonyVideo - Send yerdy log ad request");
			Yerdy.LogAdRequest(NAME_IN_YERDY);
			loggedRequest = true;
		}
	}

    public override void RequestVideo()
    {
		// adcolony doesn't have a cache request -- it manages this for you
    }

	public override bool HasVideos() 
	{
		this.LogAvailability("AdColonyHandler.hasVideos -> IsVideoAvailable = " + AdColony.IsVideoAvailable(ApiKeys.Instance.AD_COLONY_ZONE_ID) + ", IsV4VCAvailable = " + AdColony.IsV4VCAvailable(ApiKeys.Instance.AD_COLONY_ZONE_ID));
       	// The plain video check and the rewarded (V4VC) check must both pass for the configured
       	// zone.
       	return AdColony.IsVideoAvailable(ApiKeys.Instance.AD_COLONY_ZONE_ID) && AdColony.IsV4VCAvailable(ApiKeys.Instance.AD_COLONY_ZONE_ID);
	}

	public override void ShowVideo()
	{
		AdColony.ShowV4VC(false);
    }

	void OnV4VCResult(bool success, string name, int amount)
	{
		Debug.Log("AdColonyHandler - OnV4VCResult, success: " + success + ", name: " + name + ", amount: " + amount);
		// A failed view or a zero amount reports 0, so subscribers get a call either way. For
		// example, success with amount 0 passes 0.
		if (success && amount > 0)
		{
			videoCompleted(amount);
		}
		else
		{
			videoCompleted(0);
		}
	}

	void OnAdAvailabilityChange( bool available, string zoneId )
	{
		if (available && loggedRequest && !loggedFill)
		{
			Debug.Log("Send yerdy log ad fill");
			Yerdy.LogAdFill(NAME_IN_YERDY);
			loggedFill = true;
		}
    }
}
