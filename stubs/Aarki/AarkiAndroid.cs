// Stand-in for the Aarki offerwall plugin (Android; namespace Aarki: AarkiAndroid, AarkiAndroidManager): the app
// registers and the offerwall opens; the user earns nothing, so no reward callback is sent. Calls are recorded.
using System;
using System.Collections.Generic;

namespace Aarki
{
	public static class AarkiAndroid
	{
		public static string registeredKey;
		public static bool rewardsCallbackEnabled;
		public static readonly List<string> shownPlacements = new List<string>();

		public static void registerApp(string clientSecurityKey) { registeredKey = clientSecurityKey; }

		public static void enableRewardsCallback() { rewardsCallbackEnabled = true; }

		public static void showAds(string placementId, Dictionary<string, string> options) { shownPlacements.Add(placementId); }
	}

	public static class AarkiAndroidManager
	{
		public static event Action<string, int> rewardsCallbackEvent;
	}
}
