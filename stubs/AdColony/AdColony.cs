// Stand-in for the AdColony Unity SDK: the zones given to Configure report a video available (availability event
// two frames later, once loaded) and stay available; a V4VC video when shown completes on the next frame with the
// network's reward (OnV4VCResult(true, zone, rewardAmount)) for the first configured zone.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AdColony
{
	/// <summary>The reward the network gives for one completed V4VC video.</summary>
	public const int rewardAmount = 10;
	static readonly List<string> zones = new List<string>();

	public static event Action<bool, string> OnAdAvailabilityChange;
	public static event Action<bool, string, int> OnV4VCResult;

	public static void Configure(string appVersion, string appId, params string[] zoneIds)
	{
		zones.Clear();
		zones.AddRange(zoneIds);
		foreach (string zone in zoneIds)
			EngineHost.Post(() => OnAdAvailabilityChange?.Invoke(true, zone), 2);
	}

	public static bool IsVideoAvailable(string zoneId) { return zones.Contains(zoneId); }

	public static bool IsV4VCAvailable(string zoneId) { return zones.Contains(zoneId); }

	public static void ShowV4VC(bool showPrePopup)
	{
		if (zones.Count == 0) { EngineHost.Post(() => OnV4VCResult?.Invoke(false, string.Empty, 0)); return; }
		string zone = zones[0];
		EngineHost.Post(() => OnV4VCResult?.Invoke(true, zone, rewardAmount));
	}
}
