using System.Collections.Generic;

/// <summary>
/// A tunable list: the remote settings' array under its key when FetchSettings has one, else the
/// default list given here.
/// </summary>
public class CloudList<T>
{
	private List<T> defaultValue;
	private string key;

	public CloudList(List<T> defaultValue, string key)
	{
		this.defaultValue = defaultValue;
		this.key = key;
	}

	public List<T> Value
	{
		get
		{
			FetchSettings settings = FetchSettings.GetInstance;
			if (settings == null)
			{
				return defaultValue;
			}
			return settings.GetListSetting<T>(defaultValue, key);
		}
	}
}
