// Stand-in for the Chartboost Unity SDK (namespace ChartboostSDK: Chartboost, CBLocation, CBSettings,
// CBImpressionError). Caching an interstitial or rewarded video succeeds (cache event two frames later); a shown
// interstitial is dismissed at once; a shown rewarded video (if no shouldDisplay listener refuses) is displayed,
// completes with the network's reward (rewardAmount), then is dismissed and closed, a frame apart.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
	public enum CBImpressionError { }

	public class CBLocation
	{
		public static readonly CBLocation Default = new CBLocation("Default");
		readonly string name;

		CBLocation(string name) { this.name = name; }

		public override string ToString() { return name; }
	}

	/// <summary>The app id and signature set in the Chartboost settings asset (placeholders, as in GameConstants).</summary>
	public static class CBSettings
	{
		public static string getIOSAppId() { return "YOUR_CHARTBOOST_IOS_APP_ID"; }
		public static string getIOSAppSecret() { return "YOUR_CHARTBOOST_IOS_APP_SIGNATURE"; }
		public static string getSelectAndroidAppId() { return "YOUR_CHARTBOOST_ANDROID_APP_ID"; }
		public static string getSelectAndroidAppSecret() { return "YOUR_CHARTBOOST_ANDROID_APP_SIGNATURE"; }
	}

	public static class Chartboost
	{
		/// <summary>The reward the network gives for one completed rewarded video.</summary>
		public const int rewardAmount = 10;
		static readonly HashSet<string> cachedInterstitials = new HashSet<string>();
		static readonly HashSet<string> cachedVideos = new HashSet<string>();

		public static event Action<CBLocation> didCacheInterstitial;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
		public static event Action<CBLocation> didDismissInterstitial;
		public static event Action<CBLocation> didCacheRewardedVideo;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;
		public static event Func<CBLocation, bool> shouldDisplayRewardedVideo;
		public static event Action<CBLocation> didDisplayRewardedVideo;
		public static event Action<CBLocation, int> didCompleteRewardedVideo;
		public static event Action<CBLocation> didDismissRewardedVideo;
		public static event Action<CBLocation> didCloseRewardedVideo;
		public static event Action<CBLocation> didClickRewardedVideo;

		public static bool hasInterstitial(CBLocation location) { return cachedInterstitials.Contains(location.ToString()); }

		public static void cacheInterstitial(CBLocation location)
		{
			EngineHost.Post(() => { cachedInterstitials.Add(location.ToString()); didCacheInterstitial?.Invoke(location); }, 2);
		}

		public static void showInterstitial(CBLocation location)
		{
			cachedInterstitials.Remove(location.ToString());
			EngineHost.Post(() => didDismissInterstitial?.Invoke(location));
		}

		public static bool hasRewardedVideo(CBLocation location) { return cachedVideos.Contains(location.ToString()); }

		public static void cacheRewardedVideo(CBLocation location)
		{
			EngineHost.Post(() => { cachedVideos.Add(location.ToString()); didCacheRewardedVideo?.Invoke(location); }, 2);
		}

		public static void showRewardedVideo(CBLocation location)
		{
			if (shouldDisplayRewardedVideo != null)
				foreach (Func<CBLocation, bool> listener in shouldDisplayRewardedVideo.GetInvocationList())
					if (!listener(location)) return;
			cachedVideos.Remove(location.ToString());
			EngineHost.Post(() =>
			{
				didDisplayRewardedVideo?.Invoke(location);
				EngineHost.Post(() =>
				{
					didCompleteRewardedVideo?.Invoke(location, rewardAmount);
					EngineHost.Post(() => { didDismissRewardedVideo?.Invoke(location); didCloseRewardedVideo?.Invoke(location); });
				});
			});
		}
	}
}
