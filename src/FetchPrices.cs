using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

/// <summary>
/// The remote price list, fetched as JSON from GameConstants.PRICES_URL at start:
/// {"products": {"productKey": {CloudProduct fields}}, "gameModes": {"Normal": {GameModeDetails fields}}}.
/// The last good copy is kept in KeychainPrefs. Until a list is there GetProdNameToPrice is null
/// and gameModeDetails is empty, so the store items' own values stand.
/// </summary>
public class FetchPrices : MonoBehaviour
{
	/// <summary>
	/// One product's remote values. Strings and arrays left null, and numbers left negative, mean
	/// "keep the item's own value".
	/// </summary>
	public class CloudProduct
	{
		public string productName;
		public string description;
		public string lockedDescription;
		public string maxDescription;
		public string priceString;
		public string saleDesc;
		public bool isSaleActive;
		public bool isFeatured;
		public bool isVisible = true;
		public InventoryManager.ComsumableType currency = InventoryManager.ComsumableType.Coins;
		public int regPrice = -1;
		public int salePrice = -1;
		public int totalAmount = -1;
		public int totalAmount2 = -1;
		public float defaultAmount;

		// Upgrade items, one entry per level.
		public float[] levelAmounts;
		public int[] levelPrices;
		public int[] levelSalePrices;
		public InventoryManager.ComsumableType[] levelCurrencies;
		public string[] levelDescriptions;

		// Bundles: currency amounts and the products they award, awardCount[i] of awardKey[i].
		public int gems;
		public int bucks;
		public string[] awardKey = new string[0];
		public int[] awardCount = new int[0];
	}

	/// <summary>
	/// Remote tuning of one game mode; replaces the GameModeItem's own values.
	/// </summary>
	public class GameModeDetails
	{
		public int startDistance;
		public float multiplier;
		public float startSpeed;
		public float speedIncrease;
		public float speedMax;
		public float stumbleReduction;
		public float stumbleRecovery;
		public int yardMin;
		public int yardMax;
		public int roofMin;
		public int roofMax;
		public int carMin;
		public int carMax;
		public int trenchMin;
		public int trenchMax;
	}

	private class PriceList
	{
		public Dictionary<string, CloudProduct> products;
		public Dictionary<GameModeItem.GameMode, GameModeDetails> gameModes;
	}

	public static Dictionary<string, CloudProduct> GetProdNameToPrice;
	public static Dictionary<GameModeItem.GameMode, GameModeDetails> gameModeDetails = new Dictionary<GameModeItem.GameMode, GameModeDetails>();

	private const string SAVED_PRICES_KEY = "FetchedPricesJson";

	private static FetchPrices instance;

	void Awake()
	{
		if (instance != null)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);

		string saved = KeychainPrefs.GetString(SAVED_PRICES_KEY, string.Empty);
		if (saved.Length > 0)
		{
			Apply(saved);
		}
	}

	IEnumerator Start()
	{
		if (instance != this)
		{
			yield break;
		}

		yield return StartCoroutine(FetchSettings.FetchAndKeep("FetchPrices", GameConstants.PRICES_URL, SAVED_PRICES_KEY, Apply, null));
	}

	private static bool Apply(string json)
	{
		JsonSerializerOptions options = new JsonSerializerOptions();
		options.IncludeFields = true;
		options.Converters.Add(new JsonStringEnumConverter());

		PriceList list;
		try
		{
			list = JsonSerializer.Deserialize<PriceList>(json, options);
		}
		catch (Exception)
		{
			return false;
		}

		if (list == null || (list.products == null && list.gameModes == null))
		{
			return false;
		}

		GetProdNameToPrice = list.products;
		gameModeDetails = list.gameModes ?? new Dictionary<GameModeItem.GameMode, GameModeDetails>();
		return true;
	}
}
