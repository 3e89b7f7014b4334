/*
 * Single persistent entry point for interstitials and banners. Start picks the Google or Amazon
 * implementation, waits one frame, initializes it and requests the first ad, and the static
 * methods forward to it. Banner calls go straight to BrinerexBannerManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BrinerexInterstitialManager : MonoBehaviour
{
	public static BrinerexInterstitialManager instance;
	public delegate void InterstitialDismissed();
	public static InterstitialDismissed interstitialDismissed;
	
	IBrinerexInterstitialImpl impl;
	
	void Awake()
	{
		// A second copy destroys its own GameObject, so the first instance stays alive across
		// scene loads.
		if( instance != null )
		{
			GameObject.Destroy( gameObject );
			return;
		}
		
		instance = this;
		GameObject.DontDestroyOnLoad( gameObject );
	}
	
	IEnumerator Start()
	{
		if( BrinerexAds.BrinerexAdsPlatform.currentPlatform == BrinerexAds.Platform.GOOGLE )
		{
			impl = gameObject.AddComponent<BrinerexIOSGoogleInterstitialImpl>();
		}
		else if( BrinerexAds.BrinerexAdsPlatform.currentPlatform == BrinerexAds.Platform.AMAZON )
		{
			impl = gameObject.AddComponent<BrinerexAmazonInterstitialImpl>();
		}
		
		yield return null;
		
		impl.DoInitialization();
		
		RequestInterstital();
	}

	/// <summary>
	/// Static calls go through instance.impl, so they need Awake and Start to have run.
	/// </summary>
	public static void RequestInterstital()
	{
		instance.impl.RequestInterstitial();
	}
	
	public static bool HasInterstitial()
	{
		return instance.impl.HasInterstitial();
	}
	
	public static bool ShowInterstitial()
	{
		return instance.impl.ShowInterstitial();
	}


	public static void CreateBanner( bool top = true )
	{
		BrinerexBannerManager.CreateBanner( top );
	}
	
	public static void DestroyBanner()
	{
		BrinerexBannerManager.DestroyBanner();
	}
	
	public static bool ShowBannerIfAvailable { get { return BrinerexBannerManager.ShowBannerIfAvailable; } set { BrinerexBannerManager.ShowBannerIfAvailable = value; } }
}
