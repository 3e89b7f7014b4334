// Stand-in for the Yerdy promo-message and analytics SDK (Yerdy incl. AndroidPlatform and LogLevel, YerdyCallbacks,
// YerdyPurchase, YerdyPurchaseGoogle, YerdyPurchaseAmazon): Init connects (YerdyConnected on the next frame); no
// message is pending unless a test puts one there (SimulateMessage); feature uses are recorded, the other reports
// (purchases, currency, ad requests and fills, progression) are taken and dropped. ConfigureGoogleLVL takes the key
// and does nothing with it: no licence answer ever comes.
using System;
using System.Collections.Generic;
using UnityEngine;

public class YerdyPurchase
{
}

public class YerdyPurchaseGoogle : YerdyPurchase
{
	public YerdyPurchaseGoogle(string productIdentifier, string price, string receipt, string signature, bool sandbox) { }
}

public class YerdyPurchaseAmazon : YerdyPurchase
{
	public YerdyPurchaseAmazon(string productIdentifier, string price, string receipt, string user, bool sandbox) { }
}

public static class Yerdy
{
	public enum AndroidPlatform { AUTO, GOOGLE, AMAZON }
	public enum LogLevel { DEBUG }

	public static bool ShouldShowAnotherMessageAfterUserCancel;
	public static readonly List<string> featureUses = new List<string>();

	public static void SetAndroidPlatform(AndroidPlatform platform) { }

	public static void SetLogLevel(LogLevel level) { }

	/// <summary>The Google licence (LVL) check: the key is taken and nothing is done with it, so no licence answer comes.</summary>
	public static void ConfigureGoogleLVL(string publicKey) { }

	public static void Init(string appHandle, string currency1, string currency2, string currency3, string currency4, string currency5, string currency6)
	{
		EngineHost.Post(YerdyCallbacks.OnConnected);
	}

	public static void SetUserAsPreYerdy(Dictionary<string, int> existingCurrency) { }

	static string pendingPlacement;
	static Dictionary<string, int> pendingRewards;

	/// <summary>Test-only: a promo message is pending for the placement. Shown, the user takes its offer: the rewards
	/// (if any) are handed out (HandleRewards), then the message is dismissed (DidDismissMessage), a frame apart.</summary>
	public static void SimulateMessage(string placement, Dictionary<string, int> rewards)
	{
		pendingPlacement = placement;
		pendingRewards = rewards;
	}

	public static bool IsMessageAvailable(string placement) { return pendingPlacement != null && pendingPlacement == placement; }

	public static bool ShowMessage(string placement)
	{
		if (!IsMessageAvailable(placement)) return false;
		Dictionary<string, int> rewards = pendingRewards;
		pendingPlacement = null;
		pendingRewards = null;
		EngineHost.Post(() =>
		{
			if (rewards != null) YerdyCallbacks.OnRewards(rewards);
			EngineHost.Post(() => YerdyCallbacks.DidDismissMessage?.Invoke(placement));
		});
		return true;
	}

	public static void PurchasedInApp(YerdyPurchase purchase, Dictionary<string, int> currency) { }

	public static void PurchasedItem(string item, Dictionary<string, int> price, bool onSale = false) { }

	public static void EarnedCurrency(Dictionary<string, int> currency) { }

	public static void LogFeatureUse(string feature) { featureUses.Add(feature); }

	public static void LogAdRequest(string adNetworkName) { }

	public static void LogAdFill(string adNetworkName) { }

	public static void StartPlayerProgression(string category, string milestone) { }

	public static void LogPlayerProgression(string category, string milestone) { }
}

public static class YerdyCallbacks
{
	public static Action<string> DidDismissMessage;
	public static event Action YerdyConnected;
	public static event Action<string> HandleInAppPurchase;
	public static event Action<string> HandleItemPurchase;
	public static event Action<Dictionary<string, int>> HandleRewards;

	internal static void OnConnected() { YerdyConnected?.Invoke(); }
	internal static void OnRewards(Dictionary<string, int> rewards) { HandleRewards?.Invoke(rewards); }
}
