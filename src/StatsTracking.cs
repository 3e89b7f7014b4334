using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// The games' analytics events, handed on to Flurry through FlurryHelper. Counts are reported as
/// ranges (ToRange) so that events group into a few buckets.
/// </summary>
public static class StatsTracking
{
	/// <summary>
	/// Upper bounds for small running counts: minutes played, times something was done so far.
	/// </summary>
	public static int[] playTimeMinuteBuckets = new int[] { 0, 1, 2, 3, 5, 10, 15, 20, 30, 45, 60, 90, 120, 180, 240, 300 };

	/// <summary>
	/// Upper bounds for ratios such as kills per throw.
	/// </summary>
	public static double[] ratioBuckets = new double[] { 0, 0.1, 0.25, 0.5, 0.75, 1, 1.5, 2, 3, 5 };

	private static bool sessionStarted = false;

	/// <summary>
	/// The first event starts the analytics session.
	/// </summary>
	public static void logEvent(string eventName, Dictionary<string, string> parameters = null)
	{
		if (!sessionStarted)
		{
			sessionStarted = true;
			FlurryHelper.initSession();
		}
		UtilScript.Log("StatsTracking - " + eventName);

		if (parameters == null)
		{
			FlurryHelper.logEvent(eventName);
		}
		else
		{
			FlurryHelper.logEvent(eventName, parameters);
		}
	}

	/// <summary>
	/// One parameter name and value, or two string arrays of names and values taken pairwise.
	/// </summary>
	public static void logEvent(string eventName, object paramName, object paramValue)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();

		string[] names = paramName as string[];
		string[] values = paramValue as string[];
		if (names != null && values != null)
		{
			for (int i = 0; i < names.Length && i < values.Length; i++)
			{
				parameters[names[i]] = values[i];
			}
		}
		else
		{
			parameters[paramName.ToString()] = (paramValue == null) ? string.Empty : paramValue.ToString();
		}

		logEvent(eventName, parameters);
	}

	/// <summary>
	/// The bucket of ascending upper bounds that holds value, e.g. with {2, 5, 10}: 1 gives "<=2",
	/// 4 gives "3-5" and 11 gives ">10".
	/// </summary>
	public static string ToRange(int value, int[] ranges)
	{
		if (ranges.Length == 0 || value <= ranges[0])
		{
			return (ranges.Length == 0) ? value.ToString() : "<=" + ranges[0];
		}
		for (int i = 1; i < ranges.Length; i++)
		{
			if (value <= ranges[i])
			{
				return (ranges[i - 1] + 1) + "-" + ranges[i];
			}
		}
		return ">" + ranges[ranges.Length - 1];
	}

	/// <summary>
	/// As ToRange for ints; a bucket reads e.g. "0.5-0.75" (above 0.5, up to 0.75).
	/// </summary>
	public static string ToRange(double value, double[] ranges)
	{
		if (ranges.Length == 0 || value <= ranges[0])
		{
			return (ranges.Length == 0) ? value.ToString(CultureInfo.InvariantCulture) : "<=" + ranges[0].ToString(CultureInfo.InvariantCulture);
		}
		for (int i = 1; i < ranges.Length; i++)
		{
			if (value <= ranges[i])
			{
				return ranges[i - 1].ToString(CultureInfo.InvariantCulture) + "-" + ranges[i].ToString(CultureInfo.InvariantCulture);
			}
		}
		return ">" + ranges[ranges.Length - 1].ToString(CultureInfo.InvariantCulture);
	}
}
