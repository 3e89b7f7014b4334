using UnityEngine;

/// <summary>
/// AppLovin is set up once, by whichever of the video handler and the interstitial impl asks
/// first.
/// </summary>
public static class AppLovinInitialization
{
	private static bool initialized = false;

	public static void EnsureInitialized()
	{
		if( initialized ) { return; }

		Debug.Log( "BrinerexAds - initialize AppLovin" );
		initialized = true;
	}
}
