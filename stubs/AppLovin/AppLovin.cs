// Stand-in for the AppLovin Unity plugin: loads and shows answer with the plugin's event strings, sent as the message
// onAppLovinEventReceived(string) to every active GameObject (the native side's UnitySendMessage), a frame later
// (loads: two frames). A preload gives LOADEDINTER, a rewarded load LOADEDREWARDED; a shown interstitial gives
// DISPLAYEDINTER and is hidden at once (HIDDENINTER); a shown rewarded video gives DISPLAYEDINTER, REWARDAPPROVED,
// REWARDAPPROVEDINFO|amount|Coins with the network's reward (rewardAmount), then HIDDENINTER.
using UnityEngine;

public static class AppLovin
{
	/// <summary>The reward the network gives for one completed rewarded video.</summary>
	public const int rewardAmount = 10;
	static bool interstitialLoaded, rewardedLoaded;

	public static void PreloadInterstitial()
	{
		EngineHost.Post(() => { interstitialLoaded = true; Send("LOADEDINTER"); }, 2);
	}

	public static bool HasPreloadedInterstitial() { return interstitialLoaded; }

	public static void ShowInterstitial()
	{
		if (!interstitialLoaded) return;
		interstitialLoaded = false;
		EngineHost.Post(() => { Send("DISPLAYEDINTER"); EngineHost.Post(() => Send("HIDDENINTER")); });
	}

	public static void LoadRewardedInterstitial()
	{
		EngineHost.Post(() => { rewardedLoaded = true; Send("LOADEDREWARDED"); }, 2);
	}

	public static void ShowRewardedInterstitial()
	{
		if (!rewardedLoaded) return;
		rewardedLoaded = false;
		EngineHost.Post(() =>
		{
			Send("DISPLAYEDINTER");
			EngineHost.Post(() =>
			{
				Send("REWARDAPPROVED");
				Send("REWARDAPPROVEDINFO|" + rewardAmount + "|Coins");
				EngineHost.Post(() => Send("HIDDENINTER"));
			});
		});
	}

	static void Send(string ev)
	{
		foreach (GameObject target in EngineHost.SceneObjects)
			if (target.activeInHierarchy)
				target.SendMessage("onAppLovinEventReceived", ev, SendMessageOptions.DontRequireReceiver);
	}
}
