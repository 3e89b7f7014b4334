using UnityEngine;

/// <summary>
/// Banner ads. No banner network is wired in, so this only keeps a record of the banner state:
/// whether one was asked for and where.
/// </summary>
public static class BrinerexBannerManager
{
	public static bool ShowBannerIfAvailable = false;

	private static bool bannerCreated = false;
	private static bool bannerOnTop = true;

	public static void CreateBanner( bool top )
	{
		Debug.Log( "BrinerexBannerManager - create banner, top: " + top + ", show if available: " + ShowBannerIfAvailable );
		bannerCreated = true;
		bannerOnTop = top;
	}

	public static void DestroyBanner()
	{
		Debug.Log( "BrinerexBannerManager - destroy banner, was created: " + bannerCreated + ", top: " + bannerOnTop );
		bannerCreated = false;
	}
}
