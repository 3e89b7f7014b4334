using UnityEngine;

/// <summary>
/// Time-limited starter offer. The countdown runs from a start time stored in KeychainPrefs, and
/// its length comes from remote settings.
/// </summary>
public static class StarterBundleTimeTracker
{
	private const string INSTALL_DATE_KEY  = "StarterBundleTimeTracker_InstallDate2";
	private const string LAST_VERSION_KEY  = "StarterBundleTimeTracker_LastVersion2";
	private const string SETTINGS_OBJECT   = "StarterBundles";
	private const string SETTINGS_BUNDLE_DURATION = "Duration";
	private const string SETTINGS_BUNDLE_PER_VERSION = "PerVersion";

	// seconds in each time unit
	private const float SECOND = 1f;
	private const float MINUTE = 60 * SECOND;
	private const float HOUR   = 60 * MINUTE;
	private const float DAY    = 24 * HOUR;

	// duration used when no setting is available
	private const float DEFAULT_DURATION = 48 * HOUR;

	// false until initialized
	private static bool initialized = false;

	public static void Initialize() {
		// This guard keeps Refresh from being subscribed more than once.
		if(initialized) {
			return;
		}
		// Only the first launch writes the start time; later launches keep it.
		if(!KeychainPrefs.HasKey(INSTALL_DATE_KEY)) {
			KeychainPrefs.SetFloat(INSTALL_DATE_KEY, UtilScript.CurrentUnixTime());
		}
		if(!KeychainPrefs.HasKey(LAST_VERSION_KEY)) {
			KeychainPrefs.SetString(LAST_VERSION_KEY, FLU.Platform.getAppVersion());
		}

		FetchSettings.SettingsChangedEvent += Refresh;
		initialized = true;
		Refresh();
	}

	private static void Refresh() {
		if (FetchSettings.GetInstance == null) {
			return;
		}

		bool newVersionStartsNewCountdown = FetchSettings.GetInstance.GetSetting<bool>(false, SETTINGS_OBJECT, SETTINGS_BUNDLE_PER_VERSION);
		// When PerVersion is on, launching a different app version restarts the countdown from
		// now.
		if (newVersionStartsNewCountdown) {
			string newVersion      = FLU.Platform.getAppVersion();
			string oldVersion      = KeychainPrefs.GetString(LAST_VERSION_KEY);
			bool   versionsChanged = (newVersion != oldVersion);
			if( versionsChanged ) {
				KeychainPrefs.SetString(LAST_VERSION_KEY, newVersion);
				KeychainPrefs.SetFloat(INSTALL_DATE_KEY, UtilScript.CurrentUnixTime());
			}
		}
	}

	/// <summary>
	/// Gets the time left until the bundle is over.
	/// </summary>
	public static float? GetTimeLeft() {
		// don't return anything if this is not the right time
		if(FetchSettings.GetInstance == null || !initialized) {
			return null;
		}

		float duration = FetchSettings.GetInstance.GetSetting<float>(DEFAULT_DURATION, 
		                                                             SETTINGS_OBJECT, 
		                                                             SETTINGS_BUNDLE_DURATION);

		// A duration of zero or less turns the offer off.
		if(duration <= 0f) {
			return null;
		}
		
		float installDate = KeychainPrefs.GetFloat(INSTALL_DATE_KEY);
		float difference  = UtilScript.CurrentUnixTime() - installDate;
		// A negative difference, meaning the clock is earlier than the stored start, also hides
		// the offer.
		if(difference < duration && difference >= 0f) {
			return duration - difference;
		}
		return null;
	}

	/// <summary>
	/// Bool true if the starter bundle countdown is running and should display.
	/// </summary>
	public static bool ShouldDisplay() {
		return GetTimeLeft() != null;
	}

	/// <summary>
	/// Gets the time left string.
	/// </summary>
	public static string TimeLeftString() {
		float? timeLeftObject = GetTimeLeft();
		return TimeLeftString(timeLeftObject);
	}

	/// <summary>
	/// Gets the time left in hours and minutes.
	/// </summary>
	public static string TimeLeftString(float? timeLeftObject) {
		// don't return anything if this is not the right time
		if(timeLeftObject == null) {
			return string.Empty;
		}

		float timeLeft      = timeLeftObject.Value;
		string timeLeftString = "EXPIRES IN ";
		// Example: 9000 s gives 2 h, then 1800 s gives 30 min and 0 s, so "EXPIRES IN 2:30:00".
		// Under an hour the hours part is left out: 125 s gives "EXPIRES IN 02:05".
		int numHours = Mathf.FloorToInt(timeLeft / HOUR);
		if(numHours > 0) {
			timeLeft -= HOUR * numHours;
			timeLeftString += string.Format("{0}{1}", numHours, ":");
		}
		int numMinutes = Mathf.FloorToInt(timeLeft / MINUTE);
		timeLeft -= MINUTE * numMinutes;
		timeLeftString += string.Format("{00}{1}", numMinutes.ToString("00"), ":");

		int numSeconds = Mathf.FloorToInt(timeLeft / SECOND);
		timeLeft -= MINUTE * numMinutes;
		timeLeftString += string.Format("{00}", numSeconds.ToString("00"));
	
		return timeLeftString;
	}

}
