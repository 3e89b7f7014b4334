using UnityEngine;

/// <summary>
/// Rewarded-video adapter for Vungle. This build carries no Vungle plugin and no Vungle key, so
/// the handler reports itself unsupported and unconfigured, and BrinerexVideoManager skips it.
/// </summary>
public class VungleVideoHandler : AbstractVideoHandler
{
	private const string VUNGLE_APP_ID = ""; //YOUR_VUNGLE_APP_ID

	public delegate void VungleCompletedDelegate(int awarded);
	public static VungleCompletedDelegate videoCompleted = null;

	public override bool SupportedOnCurrentPlatform
	{
		get
		{
			return false;
		}
	}

	public override bool ApiKeysConfigured
	{
		get
		{
			return !string.IsNullOrEmpty(VUNGLE_APP_ID);
		}
	}

	void Awake()
	{
		Debug.Log("VungleVideoHandler.Awake()");
		if (!this.CanBeUsed)
		{
			Debug.LogWarning("BrinerexAds - Vungle not configured/supported... disabling.");
		}
	}

	public override void RequestVideo()
	{
		// nothing to cache without the Vungle plugin
	}

	public override bool HasVideos()
	{
		this.LogAvailability("Vungle video available: False");
		return false;
	}

	public override void ShowVideo()
	{
		Debug.LogWarning("VungleVideoHandler - ShowVideo: no Vungle video available");
	}
}
