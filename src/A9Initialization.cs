using UnityEngine;

/// <summary>
/// Amazon A9 ads are set up once, the first time the Amazon interstitial impl asks.
/// </summary>
public static class A9Initialization
{
	private static bool initialized = false;

	public static void EnsureInitialized()
	{
		if( initialized ) { return; }

		Debug.Log( "BrinerexAds - initialize Amazon A9" );
		initialized = true;
	}
}
