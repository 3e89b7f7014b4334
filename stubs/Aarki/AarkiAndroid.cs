// Stand-in for the Aarki offerwall plugin (Android; namespace Aarki: AarkiAndroid, AarkiAndroidManager): the app
// registers and the offerwall opens; the user earns nothing, so no reward callback is sent.
using System;
using System.Collections.Generic;

namespace Aarki
{
	public static class AarkiAndroid
	{
		public static void registerApp(string clientSecurityKey) { }

		public static void enableRewardsCallback() { }

		public static void showAds(string placementId, Dictionary<string, string> options) { }
	}

	public static class AarkiAndroidManager
	{
		public static event Action<string, int> rewardsCallbackEvent;
	}
}
