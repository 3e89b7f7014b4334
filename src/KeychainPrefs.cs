using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's store for saved values, with the API of PlayerPrefs and PlayerPrefs underneath.
/// Between EnterBatchMode and ExitBatchMode writes and deletes are held in memory and reach
/// PlayerPrefs only when the batch ends (or on Save); reads during a batch see the held values.
/// </summary>
public static class KeychainPrefs
{
	private static bool batchMode = false;

	// Held writes of the current batch; a null value is a held delete.
	private static Dictionary<string, object> pending = new Dictionary<string, object>();

	public static void EnterBatchMode()
	{
		batchMode = true;
	}

	/// <summary>
	/// Writes everything held during the batch. Calling it outside a batch does nothing.
	/// </summary>
	public static void ExitBatchMode()
	{
		batchMode = false;
		Flush();
	}

	public static bool HasKey(string key)
	{
		object value;
		if (pending.TryGetValue(key, out value))
		{
			return value != null;
		}
		return PlayerPrefs.HasKey(key);
	}

	public static int GetInt(string key, int defaultValue = 0)
	{
		object value;
		if (pending.TryGetValue(key, out value))
		{
			return (value is int) ? (int)value : defaultValue;
		}
		return PlayerPrefs.GetInt(key, defaultValue);
	}

	public static float GetFloat(string key, float defaultValue = 0f)
	{
		object value;
		if (pending.TryGetValue(key, out value))
		{
			return (value is float) ? (float)value : defaultValue;
		}
		return PlayerPrefs.GetFloat(key, defaultValue);
	}

	public static string GetString(string key, string defaultValue = "")
	{
		object value;
		if (pending.TryGetValue(key, out value))
		{
			return (value is string) ? (string)value : defaultValue;
		}
		return PlayerPrefs.GetString(key, defaultValue);
	}

	public static void SetInt(string key, int value)
	{
		if (batchMode)
		{
			pending[key] = value;
			return;
		}
		PlayerPrefs.SetInt(key, value);
	}

	public static void SetFloat(string key, float value)
	{
		if (batchMode)
		{
			pending[key] = value;
			return;
		}
		PlayerPrefs.SetFloat(key, value);
	}

	public static void SetString(string key, string value)
	{
		if (batchMode)
		{
			pending[key] = value ?? string.Empty;
			return;
		}
		PlayerPrefs.SetString(key, value);
	}

	public static void DeleteKey(string key)
	{
		if (batchMode)
		{
			pending[key] = null;
			return;
		}
		PlayerPrefs.DeleteKey(key);
	}

	/// <summary>
	/// Forgets every saved value, held ones included.
	/// </summary>
	public static void DeleteAll()
	{
		pending.Clear();
		PlayerPrefs.DeleteAll();
	}

	/// <summary>
	/// Writes to storage everything set so far, including values held by a running batch; the
	/// batch itself goes on.
	/// </summary>
	public static void Save()
	{
		Flush();
		PlayerPrefs.Save();
	}

	private static void Flush()
	{
		foreach (KeyValuePair<string, object> kvp in pending)
		{
			if (kvp.Value == null)
			{
				PlayerPrefs.DeleteKey(kvp.Key);
			}
			else if (kvp.Value is int)
			{
				PlayerPrefs.SetInt(kvp.Key, (int)kvp.Value);
			}
			else if (kvp.Value is float)
			{
				PlayerPrefs.SetFloat(kvp.Key, (float)kvp.Value);
			}
			else
			{
				PlayerPrefs.SetString(kvp.Key, (string)kvp.Value);
			}
		}
		pending.Clear();
	}
}
