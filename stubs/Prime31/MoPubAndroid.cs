// Stand-in for the Prime31 MoPub plugin (Android interstitials: MoPubAndroid, MoPubAndroidManager events): a request
// loads an ad (loaded event two frames later); showing it sends shown, then dismissed a frame later (the user closes
// it at once).
using System;
using UnityEngine;

public static class MoPubAndroid
{
	public static int interstitialsShown;
	static bool loaded;

	public static void requestInterstitalAd(string adUnitId)
	{
		EngineHost.Post(() => { loaded = true; MoPubAndroidManager.OnLoaded(); }, 2);
	}

	public static void showInterstitalAd()
	{
		if (!loaded) return;
		loaded = false;
		interstitialsShown++;
		EngineHost.Post(() => { MoPubAndroidManager.OnShown(); EngineHost.Post(MoPubAndroidManager.OnDismissed); });
	}
}

public static class MoPubAndroidManager
{
	public static event Action onInterstitialLoadedEvent;
	public static event Action onInterstitialFailedEvent;
	public static event Action onInterstitialShownEvent;
	public static event Action onInterstitialClickedEvent;
	public static event Action onInterstitialDismissedEvent;

	internal static void OnLoaded() { onInterstitialLoadedEvent?.Invoke(); }
	internal static void OnShown() { onInterstitialShownEvent?.Invoke(); }
	internal static void OnDismissed() { onInterstitialDismissedEvent?.Invoke(); }
}
