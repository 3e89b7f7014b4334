/*
 * Chooses among four video ad handlers behind one show/request interface. Start attaches each
 * handler component to this object, subscribes to their static completion delegates and maps both
 * settings names and VideoProvider values to the handlers; after one frame it asks them to
 * preload. Availability checks and ShowVideo walk a network order built from remote settings and
 * skip unusable handlers. The network that last showed a video is saved to PlayerPrefs for the
 * next ordering, and every reward funnels into the static videoCompleted delegate.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

public class BrinerexVideoManager : MonoBehaviour
{
	private const string LastNetworkPrefsKey = "BrinerexVideoManager.LastNetwork";

	public delegate void VideoCompletedDelegate(int awarded);
	public static BrinerexVideoManager instance;
	public static VideoCompletedDelegate videoCompleted;
	public  enum VideoProvider { ADCOLONY, APPLOVIN, VUNGLE, CHARTBOOST };

	/// <summary>
	/// Keys must match the network names in the settings order list; indexing with any other name
	/// throws KeyNotFoundException.
	/// </summary>
	private Dictionary<string, AbstractVideoHandler> nameToHandler = new Dictionary<string, AbstractVideoHandler>();
	private Dictionary<VideoProvider, AbstractVideoHandler> typeToHandler = new Dictionary<VideoProvider, AbstractVideoHandler>();

	private AdColonyHandler adColony;
	private ApplovinVideoHandler applovinVideo;
	private VungleVideoHandler vungleVideo;
	private ChartboostVideoHandler chartboostVideo;

	void Awake()
	{
		if (instance != null)
		{
			Destroy(gameObject);
			return;
		}
		
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	private IEnumerator Start()
	{
		// A handler already attached to this object is reused instead of a second one being added.
		adColony = this.gameObject.GetComponent<AdColonyHandler>();
		if (adColony == null)
		{
			adColony = this.gameObject.AddComponent<AdColonyHandler>();
		}

		applovinVideo = this.gameObject.GetComponent<ApplovinVideoHandler>();
		if (applovinVideo == null)
		{
			applovinVideo = this.gameObject.AddComponent<ApplovinVideoHandler>();
		}

		vungleVideo = this.gameObject.GetComponent<VungleVideoHandler>();
		if (vungleVideo == null)
		{
			vungleVideo = this.gameObject.AddComponent<VungleVideoHandler>();
		}

		chartboostVideo = this.gameObject.GetComponent<ChartboostVideoHandler>();
		if (chartboostVideo == null)
		{
			chartboostVideo = this.gameObject.AddComponent<ChartboostVideoHandler>();
		}

		AdColonyHandler.videoCompleted += this.VideoCompleted;
		ApplovinVideoHandler.videoCompleted += this.VideoCompleted;
		VungleVideoHandler.videoCompleted += this.VideoCompleted;
		ChartboostVideoHandler.videoCompleted += this.VideoCompleted;

		this.nameToHandler.Add("AdColony", this.adColony);
		this.nameToHandler.Add("Vungle", this.vungleVideo);
		this.nameToHandler.Add("Chartboost", this.chartboostVideo);
		this.nameToHandler.Add("AppLovin", this.applovinVideo);

		this.typeToHandler.Add(VideoProvider.ADCOLONY, this.adColony);
		this.typeToHandler.Add(VideoProvider.VUNGLE, this.vungleVideo);
		this.typeToHandler.Add(VideoProvider.CHARTBOOST, this.chartboostVideo);
		this.typeToHandler.Add(VideoProvider.APPLOVIN, this.applovinVideo);

		yield return null;

		this.RequestVideo();
	}

	public bool IsVideoAvailable()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable) { return false; }
		// The remote VideoSettings/enabled switch defaults to true; when it is off, no video is
		// reported available.
		if (ParseAdsService.GetInstance.GetSetting<bool>(true, "VideoSettings", "enabled"))
		{
			List<string> videoOrder = this.GetVideoOrder();
			foreach (string network in videoOrder)
			{
				AbstractVideoHandler vh = this.nameToHandler[network];
				// CanBeUsed is checked first, so this loop never calls HasVideos on an unsupported
				// or unconfigured handler.
				if (vh.CanBeUsed && vh.HasVideos())
				{
					return true;
				}
			}
			return false;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Unlike IsVideoAvailable, this skips the network check, the enabled setting and CanBeUsed.
	/// </summary>
	private bool IsVideoAvailableFrom(VideoProvider provider)
	{
		return this.typeToHandler[provider].HasVideos();
	}

	public void ShowVideo()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable) { return; }

		List<string> videoOrder = this.GetVideoOrder();

		// Builds a status string for each handler for the debug log, so an unusable handler is
		// labelled rather than queried.
		Func<AbstractVideoHandler, string> describeAvailability = (vh) =>
		{
			if (!vh.SupportedOnCurrentPlatform)
			{
				return "*Platform Not Supported*";
			}
			else if (!vh.ApiKeysConfigured)
			{
				return "*No API keys*";
			}
			else
			{
				return vh.HasVideos().ToString();
			}
		};
		Debug.Log("BrinerexVideoManager - ShowVideo - Has Videos: \nAL:" + describeAvailability(this.applovinVideo) + "\nAC:" + describeAvailability(this.adColony) + "\nVU:" + describeAvailability(this.vungleVideo) + "\nCB:" + describeAvailability(this.chartboostVideo));
		Debug.Log("BrinerexVideoManager - video order: " + string.Join(", ", videoOrder.ToArray()));

		foreach (string v in videoOrder)
		{
			if (!this.nameToHandler[v].CanBeUsed)
			{
				continue;
			}
			else if (this.nameToHandler[v].HasVideos())
			{
				Debug.Log("BrinerexVideoManager - ShowVideo - showing video by provider " + v);
				this.nameToHandler[v].ShowVideo();
				// Recording the network that showed the video lets GetVideoOrder pass it to the
				// round-robin ordering on the next call.
				PlayerPrefs.SetString(BrinerexVideoManager.LastNetworkPrefsKey, v);
				return;
			}
			else
			{
				Debug.Log("BrinerexVideoManager - ShowVideo - provider " + v + " has no videos");
			}
		}
	}

	public void ShowVideoFrom(VideoProvider provider)
	{
		this.typeToHandler[provider].ShowVideo();
	}

	public void RequestVideo()
	{
		// Only key configuration is checked here, not platform support.
		if (this.adColony.ApiKeysConfigured)
		{
			this.adColony.RequestVideo();
		}

		if (this.applovinVideo.ApiKeysConfigured)
		{
			this.applovinVideo.RequestVideo();
		}

		if (this.vungleVideo.ApiKeysConfigured)
		{
			this.vungleVideo.RequestVideo();
		}

		if (this.chartboostVideo.ApiKeysConfigured)
		{
			this.chartboostVideo.RequestVideo();
		}
	}

	public void RequestVideoFrom(VideoProvider provider)
	{
		switch (provider)
		{
			case VideoProvider.ADCOLONY:
			{
				this.adColony.RequestVideo();
				break;
			}
			case VideoProvider.APPLOVIN:
			{
					this.applovinVideo.RequestVideo();
					break;
				}
			case VideoProvider.VUNGLE:
				{
					this.vungleVideo.RequestVideo();
					break;
				}
			case VideoProvider.CHARTBOOST:
				{
					this.chartboostVideo.RequestVideo();
					break;
				}
			default:
				{
					break;
				}
		}
	}

	public void CheckForRewards()
	{ }

	private List<string> GetVideoOrder()
	{
		var videoOrder = ParseAdsService.GetInstance;
		// This default order is passed in case the VideoAdOrder setting is absent; its names match
		// the nameToHandler keys.
		var providerOrder = new List<string>(new string[] { "AdColony", "Vungle", "Chartboost", "AppLovin" });
		var videoList = videoOrder.GetListSetting<string>(providerOrder, "VideoSettings", "VideoAdOrder");
		var isRoundRobin = videoOrder.GetSetting<bool>(false, "VideoSettings", "RoundRobin");
		// Written by ShowVideo after a video is shown; before that, GetString returns its empty
		// default.
		string lastNetwork = PlayerPrefs.GetString(BrinerexVideoManager.LastNetworkPrefsKey);
		return BrinerexAdLibUtil.GetOrder(videoList, isRoundRobin, lastNetwork);
	}

	private void VideoCompleted(int awarded)
	{
		// Every handler's completion delegate is routed here and forwarded with the same awarded
		// amount.
		videoCompleted(awarded);
	}
}
