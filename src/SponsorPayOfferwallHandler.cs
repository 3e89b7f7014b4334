/*
 * Offerwall handler for SponsorPay on iOS and Google that picks the platform's app id and security
 * token, starts the plugin and polls it for earned coins. A poll runs at startup, after every
 * offerwall result and on resume from a pause longer than 20 seconds. checkingForCurrency keeps
 * only one poll in flight until its success or failure event clears the flag. Received deltas are
 * rounded and handed to BrinerexOfferwallManager.
 */
using UnityEngine;

public class SponsorPayOfferwallHandler : AbstractOfferwallHandler
{
	private SponsorPay.SponsorPayPlugin plugin;
	private float? lastPause;
	private bool checkingForCurrency;

	public override bool ApiKeysConfigured
	{
		get
		{
			if( BrinerexAds.BrinerexAdsPlatform.currentPlatform == BrinerexAds.Platform.IOS )
			{
				return !string.IsNullOrEmpty( ApiKeys.Instance.SPONSORPAY_APP_ID_IOS )
					&& !string.IsNullOrEmpty( ApiKeys.Instance.SPONSORPAY_SECURITY_TOKEN_IOS );
			}
			else if( BrinerexAds.BrinerexAdsPlatform.currentPlatform == BrinerexAds.Platform.GOOGLE )
			{
				return !string.IsNullOrEmpty( ApiKeys.Instance.SPONSORPAY_APP_ID_ANDROID )
					&& !string.IsNullOrEmpty( ApiKeys.Instance.SPONSORPAY_SECURITY_TOKEN_ANDROID );
			}
			else
			{
				return false;
			}
		}
	}

	private void Start()
	{
		plugin = SponsorPayPluginMonoBehaviour.PluginInstance;

		if( !ApiKeysConfigured )
		{
			Debug.LogWarning( "BrinerexAds - keys not set for SponsorPay, ignoring..." );
			return;
		}

		string apiKey;
		string securityToken;

		if( BrinerexAds.BrinerexAdsPlatform.currentPlatform == BrinerexAds.Platform.IOS )
		{
			apiKey = ApiKeys.Instance.SPONSORPAY_APP_ID_IOS;
			securityToken = ApiKeys.Instance.SPONSORPAY_SECURITY_TOKEN_IOS;
		}
		else if( BrinerexAds.BrinerexAdsPlatform.currentPlatform == BrinerexAds.Platform.GOOGLE )
		{
			apiKey = ApiKeys.Instance.SPONSORPAY_APP_ID_ANDROID;
			securityToken = ApiKeys.Instance.SPONSORPAY_SECURITY_TOKEN_ANDROID;
		}
		else { return; }

		plugin.OnNativeExceptionReceived += OnNativeExceptionReceived;
		plugin.OnOfferWallResultReceived += OnOfferWallResultReceived;
		plugin.OnDeltaOfCoinsReceived += OnDeltaOfCoinsReceived;
		plugin.OnDeltaOfCoinsRequestFailed += OnDeltaOfCoinsRequestFailed;

		plugin.Start( apiKey, null, securityToken );

		CheckForCurrency();
	}

	void OnApplicationPause( bool paused )
	{
		if( !ApiKeysConfigured ) { return; }

		// Example: paused at 100 s and resumed at 125 s gives 25 > 20, so coins are checked, while
		// resuming at 110 s does not check.
		if( paused )
		{
			lastPause = Time.realtimeSinceStartup;
		}
		else if( lastPause != null && Time.realtimeSinceStartup - lastPause.Value > 20f )
		{
			CheckForCurrency();
		}
	}

	public override void ShowOffers()
	{
		// Opens the wall even when keys are missing, but BrinerexOfferwallManager calls it only
		// for configured handlers.
		plugin.LaunchOfferWall( null );
	}

	public override void CheckForCurrency()
	{
		// A call made while a poll is outstanding is dropped, not queued.
		if( checkingForCurrency ) { return; }

		checkingForCurrency = true;
		plugin.RequestNewCoins();
	}

	private void OnNativeExceptionReceived( string msg )
	{
		Debug.Log( "SponsorPay native exception: " + msg );
	}

	private void OnOfferWallResultReceived( string msg )
	{
		Debug.Log( "SponsorPay offerwall result received: " + msg );
		CheckForCurrency();
	}

	private void OnDeltaOfCoinsReceived( double deltaOfCoins, string transactionId )
	{
		checkingForCurrency = false;

		// Rounded to the nearest whole coin, so 3.4 becomes 3 and a delta under 0.5 becomes 0,
		// which the manager ignores.
		var amount = Mathf.RoundToInt( (float) deltaOfCoins );

		BrinerexOfferwallManager.instance.HandlerReceivedCurrency( this, amount );
	}

	private void OnDeltaOfCoinsRequestFailed( SponsorPay.RequestError error )
	{       
		checkingForCurrency = false;      
		Debug.Log( "SponsorPay delta of coins failed: " + error.Message );
	}
}
