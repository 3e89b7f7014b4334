// Stand-in for the Amazon Mobile Ads (A9) Unity plugin (AmazonAds, AmazonAdListener events): an interstitial load
// succeeds (InterstitialAdLoaded two frames later); a shown interstitial is dismissed at once (next frame).
using System;
using UnityEngine;

public static class AmazonAds
{
	public static int interstitialsShown;
	static bool loaded;

	public static void loadInterstitialAd(int timeoutMillis)
	{
		EngineHost.Post(() => { loaded = true; AmazonAdListener.OnLoaded("interstitial"); }, 2);
	}

	public static void showInterstitialAd()
	{
		if (!loaded) return;
		loaded = false;
		interstitialsShown++;
		EngineHost.Post(() => AmazonAdListener.OnDismissed("interstitial"));
	}
}

public static class AmazonAdListener
{
	public static event Action<string> InterstitialAdLoaded;
	public static event Action<string> InterstitialFailedToLoadAd;
	public static event Action<string> InterstitialAdDismissed;

	internal static void OnLoaded(string ad) { InterstitialAdLoaded?.Invoke(ad); }
	internal static void OnDismissed(string ad) { InterstitialAdDismissed?.Invoke(ad); }
}
