using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

/// <summary>
/// The remote settings: one JSON object fetched from GameConstants.SETTINGS_URL at start. A value
/// is found by its key path, e.g. {"Ads": {"VideoSettings": {"VideoAdOrder": [...]}}} under
/// "Ads", "VideoSettings", "VideoAdOrder"; a missing or unreadable value gives the caller's
/// default. The last good copy is kept in KeychainPrefs and used until a new one arrives, so
/// with no answer (or no address set) the stored copy or the defaults stand.
/// </summary>
public class FetchSettings : Singleton<FetchSettings>
{
	/// <summary>
	/// Fired each time a fetched copy has replaced the settings.
	/// </summary>
	public static event Action SettingsChangedEvent;

	private const string SAVED_SETTINGS_KEY = "FetchedSettingsJson";

	private bool hasSettings = false;
	private JsonElement settings;

	void Awake()
	{
		if (SingletonFailure())
		{
			return;
		}

		string saved = KeychainPrefs.GetString(SAVED_SETTINGS_KEY, string.Empty);
		if (saved.Length > 0)
		{
			Apply(saved);
		}
	}

	IEnumerator Start()
	{
		// A duplicate destroyed in Awake does not fetch.
		if (GetInstance != this)
		{
			yield break;
		}

		yield return StartCoroutine(FetchAndKeep("FetchSettings", GameConstants.SETTINGS_URL, SAVED_SETTINGS_KEY, Apply, delegate
		{
			if (SettingsChangedEvent != null)
			{
				SettingsChangedEvent();
			}
		}));
	}

	/// <summary>
	/// Fetches a JSON document from the address; an answer that <paramref name="apply"/> takes is kept
	/// under <paramref name="savedKey"/> for the next start and reported to <paramref name="applied"/>.
	/// With no address, a failed fetch or an answer not taken, what was there stands.
	/// </summary>
	public static IEnumerator FetchAndKeep(string name, string url, string savedKey, Func<string, bool> apply, Action applied)
	{
		if (string.IsNullOrEmpty(url) || url.StartsWith("YOUR_"))
		{
			UtilScript.Log(name + " - no address, defaults stand");
			yield break;
		}

		WWW www = new WWW(url);
		yield return www;

		if (!string.IsNullOrEmpty(www.error))
		{
			UtilScript.LogWarning(name + " - fetch failed: " + www.error);
			yield break;
		}

		string json = www.text;
		if (!apply(json))
		{
			UtilScript.LogWarning(name + " - answer not taken, ignored");
			yield break;
		}

		KeychainPrefs.SetString(savedKey, json);
		KeychainPrefs.Save();

		if (applied != null)
		{
			applied();
		}
	}

	public T GetSetting<T>(T defaultValue, params string[] keyPath)
	{
		JsonElement element;
		T value;
		if (Find(keyPath, out element) && TryConvert<T>(element, out value))
		{
			return value;
		}
		return defaultValue;
	}

	/// <summary>
	/// A JSON array under the key path, every item of type T; anything else gives the default.
	/// </summary>
	public List<T> GetListSetting<T>(List<T> defaultValue, params string[] keyPath)
	{
		JsonElement element;
		if (!Find(keyPath, out element) || element.ValueKind != JsonValueKind.Array)
		{
			return defaultValue;
		}

		List<T> list = new List<T>();
		foreach (JsonElement item in element.EnumerateArray())
		{
			T value;
			if (!TryConvert<T>(item, out value))
			{
				return defaultValue;
			}
			list.Add(value);
		}
		return list;
	}

	private bool Apply(string json)
	{
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				if (doc.RootElement.ValueKind != JsonValueKind.Object)
				{
					return false;
				}
				settings = doc.RootElement.Clone();
				hasSettings = true;
				return true;
			}
		}
		catch (JsonException)
		{
			return false;
		}
	}

	private bool Find(string[] keyPath, out JsonElement element)
	{
		element = settings;
		if (!hasSettings || keyPath == null || keyPath.Length == 0)
		{
			return false;
		}

		foreach (string key in keyPath)
		{
			if (element.ValueKind != JsonValueKind.Object || !element.TryGetProperty(key, out element))
			{
				return false;
			}
		}
		return element.ValueKind != JsonValueKind.Null;
	}

	private static bool TryConvert<T>(JsonElement element, out T value)
	{
		value = default(T);
		Type type = typeof(T);
		try
		{
			object result;
			if (type == typeof(string))
			{
				result = (element.ValueKind == JsonValueKind.String) ? element.GetString() : element.GetRawText();
			}
			else if (type == typeof(bool))
			{
				if (element.ValueKind == JsonValueKind.True || element.ValueKind == JsonValueKind.False)
				{
					result = element.GetBoolean();
				}
				else if (element.ValueKind == JsonValueKind.Number)
				{
					result = element.GetDouble() != 0;
				}
				else
				{
					string s = element.GetString();
					result = (s == "1") || bool.Parse(s);
				}
			}
			else if (type.IsEnum)
			{
				if (element.ValueKind == JsonValueKind.Number)
				{
					result = Enum.ToObject(type, element.GetInt64());
				}
				else
				{
					result = Enum.Parse(type, element.GetString(), true);
				}
			}
			else if (type.IsPrimitive || type == typeof(decimal))
			{
				double number = (element.ValueKind == JsonValueKind.String)
					? double.Parse(element.GetString(), CultureInfo.InvariantCulture)
					: element.GetDouble();
				result = Convert.ChangeType(number, type, CultureInfo.InvariantCulture);
			}
			else
			{
				result = JsonSerializer.Deserialize<T>(element.GetRawText());
			}

			value = (T)result;
			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}
}
