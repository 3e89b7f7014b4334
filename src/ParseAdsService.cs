using System.Collections.Generic;

/// <summary>
/// The remote settings of the ad layer (network order, round robin, on/off per ad kind). They are
/// kept in the remote settings that FetchSettings loads, under the root "Ads", e.g.
/// Ads.VideoSettings.VideoAdOrder. A missing value, or no FetchSettings yet, gives the caller's
/// default.
/// </summary>
public class ParseAdsService : Singleton<ParseAdsService>
{
	private const string SETTINGS_ROOT = "Ads";

	void Awake()
	{
		SingletonFailure();
	}

	public T GetSetting<T>( T defaultValue, params string[] keyPath )
	{
		FetchSettings settings = FetchSettings.GetInstance;
		if( settings == null ) { return defaultValue; }

		return settings.GetSetting<T>( defaultValue, RootedPath( keyPath ) );
	}

	public List<T> GetListSetting<T>( List<T> defaultValue, params string[] keyPath )
	{
		FetchSettings settings = FetchSettings.GetInstance;
		if( settings == null ) { return defaultValue; }

		return settings.GetListSetting<T>( defaultValue, RootedPath( keyPath ) );
	}

	private static string[] RootedPath( string[] keyPath )
	{
		string[] path = new string[ keyPath.Length + 1 ];
		path[ 0 ] = SETTINGS_ROOT;
		keyPath.CopyTo( path, 1 );
		return path;
	}
}
