using UnityEngine;
using System;
using System.Globalization;

/// <summary>
/// Small helpers shared by both games: logging, time, transform search and number formatting.
/// </summary>
public static class UtilScript
{
	public static void Log(object message)
	{
		if (GameConstants.VERBOSE_DEBUGGING)
		{
			Debug.Log(message);
		}
	}

	public static void LogWarning(string message)
	{
		Debug.LogWarning(message);
	}

	public static void LogError(string message)
	{
		Debug.LogError(message);
	}

	/// <summary>
	/// Warnings that only matter while editing scenes; outside the editor they are dropped.
	/// </summary>
	public static void LogWarningEditor(string message)
	{
#if UNITY_EDITOR
		Debug.LogWarning(message);
#endif
	}

	/// <summary>
	/// Seconds since 1970-01-01 UTC. As a float it is only exact to a couple of minutes, which is
	/// enough for the day-scale timers that use it.
	/// </summary>
	public static float CurrentUnixTime()
	{
		return (float)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
	}

	/// <summary>
	/// Depth-first search of the children, grandchildren and so on (not parent itself) for the
	/// first transform with this exact name; null when there is none.
	/// </summary>
	public static Transform FindChildWithName(Transform parent, string childName)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			if (child.name == childName)
			{
				return child;
			}

			Transform found = FindChildWithName(child, childName);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	public static void SetLayerRecursively(GameObject go, int layer)
	{
		go.layer = layer;
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; i++)
		{
			SetLayerRecursively(t.GetChild(i).gameObject, layer);
		}
	}

	/// <summary>
	/// The format is a composite format string such as "{0:0.00}"; the decimal point is always '.'.
	/// </summary>
	public static string FormatFloat(float value, string format)
	{
		return string.Format(CultureInfo.InvariantCulture, format, value);
	}

	/// <summary>
	/// True on low-end devices, which get cheaper physics, fewer particles and slower bears: those
	/// whose GPU name holds one of the names in GameParameters.GPUBlacklist.
	/// </summary>
	public static bool isShittyDevice()
	{
		string gpu = SystemInfo.graphicsDeviceName;
		foreach (string listed in ((string)GameParameters.GPUBlacklist).Split('|'))
		{
			if (listed.Length > 0 && gpu.Contains(listed))
			{
				return true;
			}
		}
		return false;
	}
}
