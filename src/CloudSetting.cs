using System;
using System.Globalization;

/// <summary>
/// A tunable value: the remote settings' value under its key path when FetchSettings has one,
/// else the default given here. It reads as a T wherever a T is expected.
/// </summary>
public class CloudSetting<T>
{
	private T defaultValue;
	private string[] keyPath;

	public CloudSetting(T defaultValue, params string[] keyPath)
	{
		this.defaultValue = defaultValue;
		this.keyPath = keyPath;
	}

	public static implicit operator T(CloudSetting<T> s)
	{
		FetchSettings settings = FetchSettings.GetInstance;
		if (settings == null)
		{
			return s.defaultValue;
		}
		return settings.GetSetting<T>(s.defaultValue, s.keyPath);
	}

	/// <summary>
	/// An int setting that holds one of an enum's values compares with that enum by number,
	/// e.g. offersOverrideIAP == GameParameters.BucksSrc.IAP.
	/// </summary>
	public static bool operator ==(CloudSetting<T> s, Enum e)
	{
		if ((object)s == null || e == null)
		{
			return (object)s == null && e == null;
		}
		return Convert.ToInt64((T)s, CultureInfo.InvariantCulture) == Convert.ToInt64(e, CultureInfo.InvariantCulture);
	}

	public static bool operator !=(CloudSetting<T> s, Enum e)
	{
		return !(s == e);
	}
}
