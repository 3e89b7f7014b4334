using UnityEngine;

/// <summary>
/// Keys and ids of the ad, video and offerwall networks. Fill in the real values for a release
/// build. A handler whose key is empty treats the network as not configured and skips it.
/// </summary>
public class ApiKeys
{
	private static ApiKeys instance;

	public static ApiKeys Instance
	{
		get
		{
			if( instance == null )
			{
				instance = new ApiKeys();
			}
			return instance;
		}
	}

	public static string APPLOVIN_SDK_KEY = "YOUR_APPLOVIN_SDK_KEY";

	public string AD_COLONY_APP_ID = "YOUR_ADCOLONY_APP_ID";
	public string AD_COLONY_ZONE_ID = "YOUR_ADCOLONY_ZONE_ID";

	public string A9_KEY_AMAZON = "YOUR_A9_KEY_AMAZON";

	public string TAPJOY_APP_ID_ANDROID = "YOUR_TAPJOY_APP_ID_ANDROID";
	public string TAPJOY_SECRET_ANDROID = "YOUR_TAPJOY_SECRET_ANDROID";
	public string TAPJOY_APP_ID_IOS = "YOUR_TAPJOY_APP_ID_IOS";
	public string TAPJOY_SECRET_IOS = "YOUR_TAPJOY_SECRET_IOS";

	public string SPONSORPAY_APP_ID_ANDROID = "YOUR_SPONSORPAY_APP_ID_ANDROID";
	public string SPONSORPAY_SECURITY_TOKEN_ANDROID = "YOUR_SPONSORPAY_SECURITY_TOKEN_ANDROID";
	public string SPONSORPAY_APP_ID_IOS = "YOUR_SPONSORPAY_APP_ID_IOS";
	public string SPONSORPAY_SECURITY_TOKEN_IOS = "YOUR_SPONSORPAY_SECURITY_TOKEN_IOS";

	public string AARKI_CLIENT_SECURITY_KEY_ANDROID = "YOUR_AARKI_CLIENT_SECURITY_KEY_ANDROID";
	public string AARKI_OFFERWALL_PLACEMENT_ID_ANDROID = "YOUR_AARKI_OFFERWALL_PLACEMENT_ID_ANDROID";

	private const string MOPUB_INTERSTITIAL_ID_PHONE = "YOUR_MOPUB_INTERSTITIAL_ID_PHONE";
	private const string MOPUB_INTERSTITIAL_ID_TABLET = "YOUR_MOPUB_INTERSTITIAL_ID_TABLET";

	public string FLURRY_KEY()
	{
		return GameConstants.FLURRY_KEY();
	}

	/// <summary>
	/// Screens whose short side is at least 768 pixels get the tablet ad unit.
	/// </summary>
	public string MOPUB_INTERSTITIAL_ID( Resolution resolution )
	{
		if( Mathf.Min( resolution.width, resolution.height ) >= 768 )
		{
			return MOPUB_INTERSTITIAL_ID_TABLET;
		}
		return MOPUB_INTERSTITIAL_ID_PHONE;
	}
}
