using UnityEngine;

/// <summary>
/// Entry point of the in-house ad layer.
/// </summary>
public static class BrinerexAdLib
{
	public static void SetPlatform( BrinerexAds.Platform platform )
	{
		Debug.Log( "BrinerexAds - platform set to " + platform );
		BrinerexAds.BrinerexAdsPlatform.currentPlatform = platform;
	}
}
