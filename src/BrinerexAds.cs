namespace BrinerexAds
{
	/// <summary>
	/// The store build the ad layer serves. It decides which networks and keys are used.
	/// </summary>
	public enum Platform
	{
		AMAZON,
		GOOGLE,
		IOS
	}

	/// <summary>
	/// Platform info for the ad layer. The platform starts from the game's own platform constant
	/// and can be changed with BrinerexAdLib.SetPlatform.
	/// </summary>
	public static class BrinerexAdsPlatform
	{
		public static Platform currentPlatform = FromAppPlatform( GameConstants.app_platform );

		public static string getAppVersion()
		{
			return GameConstants.versionNumber;
		}

		/// <summary>
		/// Anything that is neither Amazon nor iOS counts as a Google build.
		/// </summary>
		private static Platform FromAppPlatform( string appPlatform )
		{
			if( appPlatform == GameConstants.PLATFORM_AMAZON )
			{
				return Platform.AMAZON;
			}
			if( appPlatform == GameConstants.PLATFORM_IOS )
			{
				return Platform.IOS;
			}
			return Platform.GOOGLE;
		}
	}
}
