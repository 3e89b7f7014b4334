/*
 * Static settings for the whole game: platform name strings, starting inventory amounts, service
 * keys, endpoint URLs and share text. app_platform forwards to GamePlatform's mutable static
 * field. Reassigning that field therefore changes every platform check that reads it, including
 * which key FLURRY_KEY returns.
 */
using UnityEngine;

public static class GameConstants
{
	/// <summary>
	/// Platform checks compare strings with ordinary case-sensitive equality. InterstitialHandler
	/// compares against the literals "Amazon" and "Google", so these values must stay in step with
	/// those literals.
	/// </summary>
	public const string PLATFORM_IOS = "iOS";
	public const string PLATFORM_GOOGLE = "Google";
	public const string PLATFORM_AMAZON = "Amazon";
	
	public const string bucketFolder = "KittenAssassin";
	public const string versionNumber = "1.0";
	public const int START_COINS_AMOUNT = 0;
	public const int START_TNT_AMOUNT = 100;
	public const int START_CATNIP_AMOUNT = 1;
	
	public const bool GOOGLE_STORE_IS_SANDBOXED = false;
	
	/// <summary>
	/// Unlike the constants above, these are writable static fields, so any code can reassign them
	/// at runtime.
	/// </summary>
	public static string googlePublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
	public static string googlePublicKey2 = "YOUR_GOOGLE_PLAY_PUBLIC_KEY_2";
	
	public static string TWITTER_KEY  = "YOUR_TWITTER_KEY";
	public static string TWITTER_SECRET = "YOUR_TWITTER_SECRET";
	
	/// <summary>
	/// Holds a name string, not a flag; code elsewhere can use it as a storage key.
	/// </summary>
	public static string EVER_FB_CONNECT_PARAM = "EverFbConnected";
	public static string FB_KEY = "YOUR_FACEBOOK_APP_ID";
	public static string FB_SECRET = "YOUR_FACEBOOK_APP_SECRET";
	public static string SETTINGS_URL = "YOUR_SETTINGS_URL";
	public static string PRICES_URL = "YOUR_PRICES_URL";
	public static string TIME_URL = "YOUR_TIME_URL";
	public static string KITTEN_SHARE_MESSAGE = "Come help Kitten Assassin sharp shoot his way to toppling the evil nation of Dogma!";
	public static string KITTEN_ASSASSIN_URL = "http://kittenassassin.example/fb";
	public static string KITTEN_ASSASSIN_FB_URL = "http://kittenassassin.example/fb";
	public static string KITTEN_ASSASSIN_TW_URL = "https://kittenassassin.example/twitter";
	public static string KITTEN_ASSASSIN_FB_ICON_URL = "http://www.kittenassassin.example/KittenAssassins_Icon.png";
	
	/// <summary>
	/// A property that returns a constant true, so every check on it passes.
	/// </summary>
	public static bool VERBOSE_DEBUGGING
	{
		get { return true; }
	}
	
	public static string app_platform
	{
		get { return GamePlatform.app_platform; }
	}
	
	/// <summary>
	/// Picks the analytics key by exact match on app_platform. For example, "Amazon" returns the
	/// Amazon key, while "amazon" or any other value logs an error and returns null. Callers must
	/// therefore handle null.
	/// </summary>
	public static string FLURRY_KEY()
	{
		if( app_platform == PLATFORM_IOS )
			return "YOUR_FLURRY_IOS_KEY";
		if( app_platform == PLATFORM_GOOGLE )
		    return "YOUR_FLURRY_GOOGLE_KEY";
		if( app_platform == PLATFORM_AMAZON )
		    return "YOUR_FLURRY_AMAZON_KEY";
		
		Debug.LogError( "WARNING!!! NO FLURRY KEY SPECIFIED!" );
		return null;
	}
}
