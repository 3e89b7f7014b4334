/*
 * Interstitial source that BrinerexInterstitialManager adds on the GOOGLE platform, using MoPub as
 * the main network and AppLovin as a preloaded fallback. MoPub state lives in two flags: a request
 * sets pending, the loaded event turns it into ready, and a failure clears both and schedules a
 * retry through BrinerexInterstitialManager. ShowInterstitial tries MoPub first and only then
 * AppLovin, whose next preload waits 20 seconds after a show. Dismissal raises
 * BrinerexInterstitialManager.interstitialDismissed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BrinerexIOSGoogleInterstitialImpl : MonoBehaviour, IBrinerexInterstitialImpl {
    private bool mopubInterstitialReady = false;
    private bool mopubInterstitialRequestPending = false;
	private bool applovinRequestPending = false;

    private const string MoPubYerdyName = "MoPubInterstitial";
	private const string AppLovinYerdyName = "AppLovinInterstitial";

	/// <summary>
	/// Set only when this class shows an AppLovin ad, so a hidden event fires the dismissal
	/// callback once per show.
	/// </summary>
	private bool isAppLovinShowing = false;
    
    public void DoInitialization() {
        MoPubAndroidManager.onInterstitialLoadedEvent += onInterstitialLoaded;
        MoPubAndroidManager.onInterstitialFailedEvent += onInterstitialFailed;
        MoPubAndroidManager.onInterstitialShownEvent += onInterstitialShown;
        MoPubAndroidManager.onInterstitialClickedEvent += onInterstitialClicked;
        MoPubAndroidManager.onInterstitialDismissedEvent += onInterstitialDismissed;

		AppLovinInitialization.EnsureInitialized();
    }

    public void RequestInterstitial() {
		// Runs first so that the AppLovin fallback is topped up even when the MoPub request below
		// is skipped.
		RequestApplovinFallback();

		if( mopubInterstitialReady )
		{
			Debug.Log("BrinerexInterstitialManager - mopub ad already loaded, canceling request ");
			return;
		}
		if( mopubInterstitialRequestPending )
		{
            Debug.Log("BrinerexInterstitialManager - mopub ad request still pending ");
			return;
		}

		mopubInterstitialRequestPending = true;

		// ApiKeys chooses the ad unit id from the current screen resolution.
		string adUnitId = ApiKeys.Instance.MOPUB_INTERSTITIAL_ID(Screen.currentResolution);
		Debug.Log("BrinerexInterstitialManager - Using mopub interstitial ad unit id: " + adUnitId);

		MoPubAndroid.requestInterstitalAd(adUnitId);
		LogAdRequest(MoPubYerdyName);
    }

	private void RequestApplovinFallback()
	{
		AppLovinInitialization.EnsureInitialized();

		// No preload starts while an ad is cached or a preload is already pending.
		if( AppLovin.HasPreloadedInterstitial() || applovinRequestPending ) { return; }

		LogAdRequest(AppLovinYerdyName);
		AppLovin.PreloadInterstitial();
		applovinRequestPending = true;
	}

	public bool HasInterstitial()
	{
		return mopubInterstitialReady || AppLovin.HasPreloadedInterstitial();
	}
    
    public bool ShowInterstitial() {
        if (mopubInterstitialReady) {
            MoPubAndroid.showInterstitalAd();
			// Cleared at show time so that the dismissal's RequestInterstitial loads a new MoPub
			// ad.
			mopubInterstitialReady = false;

			return true;
        } else {
            Debug.LogError("BrinerexInterstitialManager - ShowInterstitial: MoPub interstitial is not ready");
        }

		if( AppLovin.HasPreloadedInterstitial() )
		{
			AppLovin.ShowInterstitial();
			ApplovinRequest();
			isAppLovinShowing = true;
			return true;
		}
		else
		{
            Debug.LogError("BrinerexInterstitialManager - ShowInterstitial: AppLovin interstitial is not available");
		}

		return false;
    }

	private void ApplovinRequest()
	{
		// The coroutine is started by method name, so renaming DelayApplovinRequest breaks this
		// call without a compile error.
		StartCoroutine("DelayApplovinRequest");
	}

	private IEnumerator DelayApplovinRequest()
	{
		yield return new WaitForSeconds( 20.0f );

		RequestApplovinFallback();
	}

	private void LogAdRequest( string networkName )
	{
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

    IEnumerator WaitAndRetry() {
        Debug.Log("BrinerexInterstitialManager - wait 20 before mopub interstitial request... ");
        // Waits 30 seconds, then retries through the static manager, which needs
        // BrinerexInterstitialManager.instance to be set.
        yield return new WaitForSeconds(30);
        Debug.Log("BrinerexInterstitialManager - request mopub interstitial now... ");
        BrinerexInterstitialManager.RequestInterstital();
    }
	
	//MOPUB EVENTS
	public void onInterstitialLoaded() {
        // Loads that arrive with no pending request are ignored and not counted as fills.
        if (mopubInterstitialRequestPending)
		{
			Debug.Log("BrinerexInterstitialManager - mopub onInterstitialLoaded: ");
			mopubInterstitialReady = true;
			mopubInterstitialRequestPending = false;

			LogAdFill(MoPubYerdyName);
		}
    }
    
    public void onInterstitialFailed() {
        Debug.Log("BrinerexInterstitialManager - mopub onInterstitialFailed: ");
        mopubInterstitialReady = false;
        mopubInterstitialRequestPending = false;
        
        StartCoroutine(WaitAndRetry());
    }

    public void onInterstitialShown() {
        Debug.Log("BrinerexInterstitialManager - mopub onInterstitialShown: ");
        
    }
    
    public void onInterstitialClicked() {
        Debug.Log("BrinerexInterstitialManager - mopub onInterstitialClicked: ");
        
    }
    
    public void onInterstitialDismissed() {
        Debug.Log("BrinerexInterstitialManager - mopub onInterstitialDismissed: ");

		// Listeners hear of the dismissal before the next ad is requested.
		BrinerexInterstitialManager.InterstitialDismissed callback = BrinerexInterstitialManager.interstitialDismissed;
		if( callback != null ) { callback(); }

		RequestInterstitial();
    }

	private void onAppLovinEventReceived( string ev )
	{
		if( isAppLovinShowing && ev == "HIDDENINTER" )
		{
			BrinerexInterstitialManager.InterstitialDismissed callback = BrinerexInterstitialManager.interstitialDismissed;
			if( callback != null ) { callback(); }

			isAppLovinShowing = false;
		}

		// Takes AppLovin events as strings: a failed load clears the pending flag so
		// RequestApplovinFallback can try again, and a loaded event logs a fill even if no request
		// was pending.
		if( applovinRequestPending && ev == "LOADFAILED" )
		{
			applovinRequestPending = false;
		}
		else if( ev == "LOADEDINTER" )
		{
			LogAdFill(AppLovinYerdyName);
			applovinRequestPending = false;
		}
	}
}
