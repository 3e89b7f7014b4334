// Stand-in for the Yerdy promo-message and analytics SDK (Yerdy incl. AndroidPlatform and LogLevel, YerdyCallbacks,
// YerdyPurchase, YerdyPurchaseGoogle, YerdyPurchaseAmazon): Init connects (YerdyConnected on the next frame); no
// message is pending unless a test puts one there (SimulateMessage); every report (purchases, currency, feature use, ad requests and fills, progression) is
// recorded in public lists. ConfigureGoogleLVL keeps the key but no licence is ever reported valid.
using System;
using System.Collections.Generic;
using UnityEngine;

public class YerdyPurchase
{
	public readonly string productIdentifier, price, receipt;
	public readonly bool sandbox;

	protected YerdyPurchase(string productIdentifier, string price, string receipt, bool sandbox)
	{
		this.productIdentifier = productIdentifier;
		this.price = price;
		this.receipt = receipt;
		this.sandbox = sandbox;
	}
}

public class YerdyPurchaseGoogle : YerdyPurchase
{
	public readonly string signature;

	public YerdyPurchaseGoogle(string productIdentifier, string price, string receipt, string signature, bool sandbox)
		: base(productIdentifier, price, receipt, sandbox)
	{
		this.signature = signature;
	}
}

public class YerdyPurchaseAmazon : YerdyPurchase
{
	public readonly string user;

	public YerdyPurchaseAmazon(string productIdentifier, string price, string receipt, string user, bool sandbox)
		: base(productIdentifier, price, receipt, sandbox)
	{
		this.user = user;
	}
}

public static class Yerdy
{
	public enum AndroidPlatform { AUTO, GOOGLE, AMAZON }
	public enum LogLevel { DEBUG }

	public class ItemPurchase
	{
		public string item;
		public Dictionary<string, int> price;
		public bool onSale;
	}

	public static bool ShouldShowAnotherMessageAfterUserCancel;
	public static string appHandle;
	public static string[] currencies;
	public static AndroidPlatform androidPlatform;
	public static LogLevel logLevel;
	public static string googleLVLKey;
	public static Dictionary<string, int> preYerdyCurrency;
	public static readonly List<KeyValuePair<YerdyPurchase, Dictionary<string, int>>> inAppPurchases = new List<KeyValuePair<YerdyPurchase, Dictionary<string, int>>>();
	public static readonly List<ItemPurchase> itemPurchases = new List<ItemPurchase>();
	public static readonly List<Dictionary<string, int>> earnedCurrency = new List<Dictionary<string, int>>();
	public static readonly List<string> featureUses = new List<string>();
	public static readonly List<string> adRequests = new List<string>();
	public static readonly List<string> adFills = new List<string>();
	/// <summary>Progression reports in order: "start" or "log", category, milestone.</summary>
	public static readonly List<string[]> playerProgression = new List<string[]>();

	public static void SetAndroidPlatform(AndroidPlatform platform) { androidPlatform = platform; }

	public static void SetLogLevel(LogLevel level) { logLevel = level; }

	/// <summary>The Google licence (LVL) check is configured, but the stand-in never reports a licensed user.</summary>
	public static void ConfigureGoogleLVL(string publicKey) { googleLVLKey = publicKey; }

	public static void Init(string appHandle, string currency1, string currency2, string currency3, string currency4, string currency5, string currency6)
	{
		Yerdy.appHandle = appHandle;
		currencies = new[] { currency1, currency2, currency3, currency4, currency5, currency6 };
		EngineHost.Post(YerdyCallbacks.OnConnected);
	}

	public static void SetUserAsPreYerdy(Dictionary<string, int> existingCurrency) { preYerdyCurrency = existingCurrency; }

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

	public static void PurchasedInApp(YerdyPurchase purchase, Dictionary<string, int> currency)
	{
		inAppPurchases.Add(new KeyValuePair<YerdyPurchase, Dictionary<string, int>>(purchase, currency));
	}

	public static void PurchasedItem(string item, Dictionary<string, int> price, bool onSale = false)
	{
		itemPurchases.Add(new ItemPurchase { item = item, price = price, onSale = onSale });
	}

	public static void EarnedCurrency(Dictionary<string, int> currency) { earnedCurrency.Add(currency); }

	public static void LogFeatureUse(string feature) { featureUses.Add(feature); }

	public static void LogAdRequest(string adNetworkName) { adRequests.Add(adNetworkName); }

	public static void LogAdFill(string adNetworkName) { adFills.Add(adNetworkName); }

	public static void StartPlayerProgression(string category, string milestone) { playerProgression.Add(new[] { "start", category, milestone }); }

	public static void LogPlayerProgression(string category, string milestone) { playerProgression.Add(new[] { "log", category, milestone }); }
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
