/*
 * Interstitial source for the AMAZON platform that keeps Chartboost and Amazon A9 ads preloaded
 * and shows whichever is ready, in an order that can rotate from one show to the next.
 * DoInitialization subscribes to both SDKs' events and must run before RequestInterstitial, and
 * each dismissal then requests the next ad and raises
 * BrinerexInterstitialManager.interstitialDismissed. Chartboost's cache state is read from the
 * SDK, while A9's is tracked in two flags that RequestInterstitial sets and the load callbacks
 * clear. The last network shown is saved in PlayerPrefs, so the rotation carries over across
 * restarts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ChartboostSDK;


public class BrinerexAmazonInterstitialImpl : MonoBehaviour, IBrinerexInterstitialImpl {

	private const string ChartboostYerdyName = "ChartboostInterstitial";
	private const string A9YerdyName = "AmazonA9Interstitial";

	private const string LastNetworkPrefsKey = "BrinerexAmazonInterstitialImpl.LastNetwork";

	private const string NameChartboost = "Chartboost";
	private const string NameAmazonA9 = "AmazonA9";

	private static readonly CBLocation LOCATION = CBLocation.Default;

	/// <summary>
	/// True from a load call until the A9 loaded or failed callback; it blocks duplicate loads and
	/// makes those callbacks ignore loads this class did not start.
	/// </summary>
	private bool isRequestingAmazonAd = false;
	private bool isAmazonAdLoaded = false;

	/// <summary>
	/// Reads the Android Chartboost ids on both GOOGLE and AMAZON despite the local names, and a
	/// missing, empty or "0" id or secret counts as not set up.
	/// </summary>
	private bool AreChartboostApiKeysSetup()
	{
		string iosAppId;
		string iosAppSecret;
		switch( BrinerexAds.BrinerexAdsPlatform.currentPlatform )
		{
		case BrinerexAds.Platform.IOS:
			iosAppId = CBSettings.getIOSAppId();
			iosAppSecret = CBSettings.getIOSAppSecret();
			break;
			
		case BrinerexAds.Platform.GOOGLE:
		case BrinerexAds.Platform.AMAZON:
			iosAppId = CBSettings.getSelectAndroidAppId();
			iosAppSecret = CBSettings.getSelectAndroidAppSecret();
			break;
			
		default:
			iosAppId = null;
			iosAppSecret = null;
			break;
		}
		
		return !string.IsNullOrEmpty( iosAppId ) && !string.IsNullOrEmpty( iosAppSecret ) && iosAppId != "0" && iosAppSecret != "0";
	}

	private bool AreA9ApiKeysSetup()
	{
		return !string.IsNullOrEmpty( ApiKeys.Instance.A9_KEY_AMAZON );
	}

	public void DoInitialization() {
		Chartboost.didCacheInterstitial += ChartboostDidCacheInterstitial;
		Chartboost.didFailToLoadInterstitial += ChartboostDidFailToLoadInterstitial;
		Chartboost.didDismissInterstitial += ChartboostDidDismissInterstitial;

		AmazonAdListener.InterstitialAdLoaded += AmazonInterstitialAdLoaded;
		AmazonAdListener.InterstitialFailedToLoadAd += AmazonInterstitialFailedToLoadAd;
		AmazonAdListener.InterstitialAdDismissed += AmazonInterstitialAdDismissed;

		A9Initialization.EnsureInitialized();
	}

	public void RequestInterstitial()
	{
		if( AreChartboostApiKeysSetup() )
		{
			if( !Chartboost.hasInterstitial( LOCATION ) )
			{
				Chartboost.cacheInterstitial( LOCATION );
				LogAdRequest( ChartboostYerdyName );
			}
		}
		else
		{
			Debug.LogWarning( "BrinerexAds - ignoring chartboost, no keys setup" );
		}

		if( AreA9ApiKeysSetup() )
		{
			if( !isAmazonAdLoaded && !isRequestingAmazonAd )
			{
				AmazonAds.loadInterstitialAd( 10000 );
				LogAdRequest( A9YerdyName );
				isRequestingAmazonAd = true;
			}
		}
		else
		{
			Debug.LogWarning( "BrinerexAds - ignoring A9, no keys setup" );
		}
	}

	public bool HasInterstitial()
	{
		// && binds tighter than ||, so this is true when either network has both its keys and a
		// ready ad.
		return AreChartboostApiKeysSetup() && Chartboost.hasInterstitial( LOCATION ) || AreA9ApiKeysSetup() && isAmazonAdLoaded;
	}

	public bool ShowInterstitial()
	{
		// Networks are tried in GetOrder's sequence and the first one that shows wins; names in
		// the remote list other than the two known ones are skipped.
		foreach( var network in GetOrder() )
		{
			switch( network )
			{
				case NameAmazonA9:
					if( AttemptAmazon() ) { return true; }
					break;

				case NameChartboost:
					if( AttemptChartboost() ) { return true; }
					break;
			}
		}

		return false;
	}

	/// <summary>
	/// Example with the default order [AmazonA9, Chartboost]: if AmazonA9 was shown last (index 0)
	/// the result is [Chartboost, AmazonA9], and if Chartboost was last (index 1) the rotation
	/// gives back the original order. An empty or unknown saved name, or RoundRobin turned off,
	/// also returns the original order unchanged.
	/// </summary>
	private IEnumerable<string> GetOrder()
	{
		ParseAdsService pads = ParseAdsService.GetInstance;
		bool performRoundRobin = pads.GetSetting<bool>( true, "InterstitialSettings", "Amazon", "RoundRobin" );
		var originalOrder = pads.GetListSetting<string>(    new List<string>{ NameAmazonA9, NameChartboost },
		                                                    "InterstitialSettings", "Amazon", "Order" );

		if( performRoundRobin )
		{
			string lastNetwork = PlayerPrefs.GetString( LastNetworkPrefsKey, string.Empty );
			int lastIndex = originalOrder.IndexOf( lastNetwork );
			if( lastIndex >= 0 )
			{
				var chartboostFirst = new List<string>();
				for( int lp = lastIndex + 1; lp < originalOrder.Count; lp++ )
				{
					chartboostFirst.Add( originalOrder[ lp ] );
				}
				for( int lp = 0; lp <= lastIndex; lp++ )
				{
					chartboostFirst.Add( originalOrder[ lp ] );
				}
				return chartboostFirst;
			}
			else
			{
				return originalOrder;
			}
		}
		else
		{
			return originalOrder;
		}
	}

	private bool AttemptAmazon() {
		if( AreA9ApiKeysSetup() && isAmazonAdLoaded )
		{
			AmazonAds.showInterstitialAd();
			// Cleared so that the next RequestInterstitial loads a fresh A9 ad.
			isAmazonAdLoaded = false;
			PlayerPrefs.SetString( LastNetworkPrefsKey, NameAmazonA9 );
			return true;
		}

		return false;
	}

	private bool AttemptChartboost() {
		if( AreChartboostApiKeysSetup() && Chartboost.hasInterstitial( LOCATION ) )
		{
			Chartboost.showInterstitial( LOCATION );
			PlayerPrefs.SetString( LastNetworkPrefsKey, NameChartboost );
			return true;
		}

		return false;
	}




	private void ChartboostDidCacheInterstitial( CBLocation location )
	{
		// Locations are compared by their string form, and events for other locations are ignored.
		if( location.ToString() == LOCATION.ToString() )
		{
			LogAdFill( ChartboostYerdyName );
		}
	}

	private void ChartboostDidFailToLoadInterstitial( CBLocation location, CBImpressionError error )
	{
		if( location.ToString() == LOCATION.ToString() )
		{
			Debug.Log( "Chartboost failed to load: " + error.ToString() );
		}
	}

	private void ChartboostDidDismissInterstitial( CBLocation location )
	{
		if( location.ToString() == LOCATION.ToString() )
		{
			// Requests the replacement ad before telling listeners that the ad closed.
			RequestInterstitial();
			
			BrinerexInterstitialManager.InterstitialDismissed callback = BrinerexInterstitialManager.interstitialDismissed;
			if( callback != null ) { callback(); }
		}
	}

	private void AmazonInterstitialAdLoaded( string s )
	{
		// A load that arrives while no request is pending leaves the flags unchanged and logs no
		// fill.
		if( isRequestingAmazonAd )
		{
			isAmazonAdLoaded = true;
			isRequestingAmazonAd = false;
			
			LogAdFill( A9YerdyName );
		}
	}

	private void AmazonInterstitialFailedToLoadAd( string s )
	{
		if( isRequestingAmazonAd )
		{
			isAmazonAdLoaded = false;
			isRequestingAmazonAd = false;
			Debug.Log( "Amazon A9 failed to load interstitial - " + s );
		}
	}

	private void AmazonInterstitialAdDismissed( string s )
	{
		RequestInterstitial();

		BrinerexInterstitialManager.InterstitialDismissed callback = BrinerexInterstitialManager.interstitialDismissed;
		if( callback != null ) { callback(); }
	}

	private void LogAdRequest( string networkName )
	{
		// Yerdy request and fill counts are logged only when some network is reachable.
		if( Application.internetReachability != NetworkReachability.NotReachable )
		{
			Yerdy.LogAdRequest( networkName );
		}
	}
	
	private void LogAdFill( string networkName )
	{
		if( Application.internetReachability != NetworkReachability.NotReachable )
		{
			Yerdy.LogAdFill( networkName );
		}
	}
}
