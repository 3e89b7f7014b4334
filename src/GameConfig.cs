/*
 * Holds tuning values and outbound link settings as static CloudSetting fields, each built from a
 * value and a string key, plus per-instance phrase lists for in-game text. The first GameConfig to
 * run Awake becomes the static instance and picks badGuyIdx from hitBadGuyPhrases. GetLink maps a
 * WEB_LINKS value to its setting, and the portrait methods read and write the chosen portrait path
 * in KeychainPrefs under PORTRAIT_KEY.
 */
using UnityEngine;

public class GameConfig : MonoBehaviour
{

	public enum WEB_LINKS {TWITTER, FACEBOOK, TPM, SUPER_CHANNEL, CMF, AMF, SWITCH, BELL, MOSAIC };

	// put config settings here
	public static CloudSetting<int>dailyRewardAmt = new CloudSetting<int>(2000, "dailyRewardAmt"); 
	public static CloudSetting<float>slowMoDuration = new CloudSetting<float>(5.0f, "slowMoDuration"); 
	public static CloudSetting<int>deadliestKittenVisible = new CloudSetting<int>(0, "deadliestKittenVisible"); 
	public static CloudSetting<string>bellLink = new CloudSetting<string>("http://www.bellfund.ca/", "bellLink"); 
	public static CloudSetting<string>twLink = new CloudSetting<string>("http://studio-one.example/", "twLink"); 
	public static CloudSetting<string>fbLink = new CloudSetting<string>("https://www.facebook.com/KittenAssassin/", "fbLink"); 
	public static CloudSetting<string>tpmLink = new CloudSetting<string>("http://studio-two.example/", "tpmLink"); 
	public static CloudSetting<string>scLink = new CloudSetting<string>("http://www.superchannel.ca/", "scLink"); 
	public static CloudSetting<string>cmfLink = new CloudSetting<string>("http://www.cmf-fmc.ca/", "cmfLink"); 
	public static CloudSetting<string>amfLink = new CloudSetting<string>("http://film.alberta.ca/", "amfLink"); 
	public static CloudSetting<string>switchLink = new CloudSetting<string>("http://dev.studio-three.example/kitten/beta", "switchLink"); 
	public static CloudSetting<string>mosaicLink = new CloudSetting<string>("http://studio-one.example/", "mosaicLink"); 
	public string [] missedOppPhrases = new string [] { "Doh!" };
	public string [] hitBadGuyPhrases = null;
	public string [] hitGoodGuyPhrases = new string [] { "Oops, Sorry!", "Dang Civilians!"};
	public string [] hitBirdPhrases = new string [] { "Bird Makes Me Angry!", "Open Season!", "Tweet this!" };
	public string hitTpmCharacterPhrase = "Complete mission for a bonus!";
	/// <summary>
	/// GetCurrPortrait falls back to this value when nothing is saved under PORTRAIT_KEY.
	/// </summary>
	public static string DEFAULT_PORTRAIT = "Portraits/kitten-aiming-";
	public static string CONTEST_PORTRAIT = "Portraits/Contest-kitten-aiming-";
	public string [] dailyRewardBrief = new string [] { "Kill bird for cash!" };
	public string [] dailyRewardFail = new string [] { "Missed your chance to kill the bird, try again tomorrow!" };
	public string [] dailyRewardTryAgain = new string [] { "Got some bullets left, try killing bird again!" };
	/// <summary>
	/// Static, so the index picked by the first Awake holds for the rest of the run unless other
	/// code assigns it.
	/// </summary>
	public static int badGuyIdx = 0;
	public static GameConfig instance;
	public static string PORTRAIT_KEY = "PorTraitKey";
	
	
	/// <summary>
	/// A second GameConfig leaves the existing instance in place and does not reroll badGuyIdx.
	/// </summary>
	void Awake()
	{
		if (GameConfig.instance == null)
		{
			GameConfig.instance = this;
			// Example: with three phrases this passes bounds 0 and 2 to RandomUtil.Rnd.
			badGuyIdx = RandomUtil.Rnd(0, hitBadGuyPhrases.Length - 1);
		}
	}

	/// <summary>
	/// Returning a CloudSetting where a string is expected needs a conversion to string; all nine
	/// enum members have a case, so default only catches values cast from out-of-range integers and
	/// gives the fbLink setting.
	/// </summary>
	public static string GetLink(WEB_LINKS link)
	{

		switch (link)
		{
		case WEB_LINKS.FACEBOOK:
			return fbLink;
		case WEB_LINKS.TWITTER:
			return twLink;
		case WEB_LINKS.TPM:
			return tpmLink;
		case WEB_LINKS.SUPER_CHANNEL:
			return scLink;
		case WEB_LINKS.CMF:
			return cmfLink;
		case WEB_LINKS.AMF:
			return amfLink;
		case WEB_LINKS.SWITCH:
			return switchLink;
		case WEB_LINKS.BELL:
			return bellLink;
		case WEB_LINKS.MOSAIC:
			return mosaicLink;
		default:
			return fbLink;
		}
	}

	public string GetCurrPortrait()
	{
		// Checking HasKey first means a portrait is never read for a key that was never saved.
		if (KeychainPrefs.HasKey(PORTRAIT_KEY))
		{
			return KeychainPrefs.GetString(PORTRAIT_KEY);
		}
		return  DEFAULT_PORTRAIT;
	}

	/// <summary>
	/// Overwrites any stored value; GetCurrPortrait then returns usePortrait instead of
	/// DEFAULT_PORTRAIT.
	/// </summary>
	public void SetPortrait(string usePortrait)
	{
		KeychainPrefs.SetString(PORTRAIT_KEY, usePortrait);
	}

}
