using UnityEngine;
using System;

public class LocalNotificationManager : MonoBehaviour
{
	#region Interface

	private interface INotificationBridge
	{
		void CancelAllNotifications();
		void AddNotification(float fireDate, string message, int badge);
		void FlushNotifications();
	}
	
	#endregion

	#region Editor Notifications

	private class EditorNotificationBridge : INotificationBridge 
	{
		private const bool DEBUG = false;

		public void CancelAllNotifications() {
			if (DEBUG) { Debug.Log ("C# CancelAllNotifications()"); }
		}

		public void AddNotification(float fireDate, string message, int badge) {
			if (DEBUG) { Debug.Log("C# EditorNotificationBridge::AddNotification(fireDate="+fireDate+"; message="+message+"; badge="+badge+");");	}
		}
		
		public void FlushNotifications() {
			if (DEBUG) { Debug.Log ("C# EditorNotificationBridge::FlushNotifications();"); }
		}
	}

	#endregion
	
	#region Android Notifications

	private class AndroidNotificationBridge : INotificationBridge {
		private int currentNotificationId;

		public void CancelAllNotifications() {
			AndroidNotificationBinding.PurgeNotifications();
			currentNotificationId = 0;
		}
		
		public void AddNotification(float fireDate, string message, int badge) {
			AndroidNotification notification = new AndroidNotification();
			notification.notificationId = ++currentNotificationId;
			notification.title = "Kitten Assassin needs you!";
			notification.tickerText = message;
			notification.alertBody = message;
			notification.notifyTime = (long) (fireDate*1000);
			AndroidNotificationBinding.AddNotification(notification);
		}
		
		public void FlushNotifications() {
			AndroidNotificationBinding.CommitNotifications();
		}
	}
	
	
	#endregion

	#region Constants

	private const string FETCH_SETTINGS_BASE_OBJECT = "LocalNotifications";
	private const string FETCH_SETTINGS_ENABLED = "enabled";
	private const string FETCH_SETTINGS_CHECKLIST_MESSAGE = "checklistMessage";
	private const string FETCH_SETTINGS_ADRENALINE_MESSAGE = "adrenalineMessage";
	private const string FETCH_SETTINGS_SMALL_FREE_ADRENALINE_MESSAGE = "smallFreeAdrenalineMessage";
	private const string FETCH_SETTINGS_LARGE_FREE_ADRENALINE_MESSAGE = "largeFreeAdrenalineMessage";

	private const string DEFAULT_CHECKLIST_MESSAGE = "The Daily Checklist Items have been refreshed! Happy hunting!";
	private const string DEFAULT_ADRENALINE_MESSAGE = "Thirsty? Adrenaline has been fully recharged!";
	private const string DEFAULT_SMALL_FREE_ADRENALINE_MESSAGE = "It's been 5 days since your last Drop! Here's 3 FREE cans of Adrenaline! Get jumping!";
	private const string DEFAULT_LARGE_FREE_ADRENALINE_MESSAGE = "Death Drop misses you! Here's 10 FREE cans of Adrenaline! Get jumping!";
	private const string DEFAULT_DAILY_REWARD_MESSAGE = "That pesky bird is back! Hunt him down to get more cash!";
	private const string DEFAULT_LONG_ABSENCE_MESSAGE = "Think of the kittens waiting for their hero to save them!";
	// key names in fetchJSON
	private const string FETCH_SETTINGS_DAILY_REWARD_MESSAGE = "dailyRewardMessage";
	private const string FETCH_SETTINGS_LONG_ABSENCE_MESSAGE = "longAbsenceMessage";

	private const string KEYCHAIN_ENABLED_KEY = "LocalNotificationsManager.Enabled";

    #endregion

    #region Public

    public static LocalNotificationManager Instance;

	#endregion

	#region Private

	private INotificationBridge nativeBridge;

	#endregion
	
	#region MonoBehaviour Methods
	
	void Awake () {
		Instance = this;

		if (!KeychainPrefs.HasKey(KEYCHAIN_ENABLED_KEY)) {
			KeychainPrefs.SetInt(KEYCHAIN_ENABLED_KEY, 1);
		}

#if UNITY_ANDROID && !UNITY_EDITOR
		nativeBridge = new AndroidNotificationBridge();
#else
        nativeBridge = new EditorNotificationBridge();
#endif
    }

	void Start() {
		RescheduleNotifications();
	}

	void OnApplicationPause()
	{
		RescheduleNotifications();
	}

	void OnApplicationQuit()
	{
		RescheduleNotifications();
	}

	private void RescheduleNotifications()
	{
		if (nativeBridge == null) {
			return;
		}

		// cancel everything before rescheduling
		nativeBridge.CancelAllNotifications();

		bool canSchedule = false;
		if (FetchSettings.GetInstance != null) {
			canSchedule = FetchSettings.GetInstance.GetSetting<bool>(
						true, new string[] {FETCH_SETTINGS_BASE_OBJECT, FETCH_SETTINGS_ENABLED});
		}
		bool userEnabled = IsLocalNotificationsEnabled();

		if (canSchedule && userEnabled) {
			// pull this from middle file for safety
			if (FetchTime.GetInstance().GetNtpTime() != DateTime.MinValue) {
				if (DailyRewardManager.instance != null 
                    && DailyRewardManager.instance.minLevelToUnlockDailyReward.IsCompleted()) {
					ScheduleDailyReminderNotification();
				} else {
					Debug.Log ("No Daily Reward local message yet, haven't played to min level");
				}
				ScheduleLongAbsenceNotification();
			}
		} else {
			Debug.Log ("LocalNotification NOT enabled, cloud: " + canSchedule + ", user: " + userEnabled);
		}
		
		if (Debug.isDebugBuild) {
			ScheduleTestNotifcation();
		}
		
		nativeBridge.FlushNotifications();
	}
	
	private void ScheduleDailyReminderNotification()
	{
		float daysBeforeNotification = GameParameters.daysBeforeDailyRewardReminder;
		if (daysBeforeNotification > 0) {
			float fireDate = UtilScript.CurrentUnixTime() + daysBeforeNotification*24*60*60;
			string message = FetchSettings.GetInstance.GetSetting(
				DEFAULT_DAILY_REWARD_MESSAGE,
				new string[] {FETCH_SETTINGS_BASE_OBJECT, FETCH_SETTINGS_DAILY_REWARD_MESSAGE});

			nativeBridge.AddNotification(fireDate, message, 1);
			Debug.Log ("Daily Reward notification added to happen in X days: " + daysBeforeNotification);
		}
	}
	
	private void ScheduleLongAbsenceNotification()
	{
		float daysBeforeNotification = GameParameters.daysBeforeLongAbsenceReminder;
		if (daysBeforeNotification > 0) {
			float fireDate = UtilScript.CurrentUnixTime() + daysBeforeNotification*24*60*60;
			string message = FetchSettings.GetInstance.GetSetting(
				DEFAULT_LONG_ABSENCE_MESSAGE,
				new string[] {FETCH_SETTINGS_BASE_OBJECT, FETCH_SETTINGS_LONG_ABSENCE_MESSAGE});
			
			nativeBridge.AddNotification(fireDate, message, 1);
			Debug.Log ("Long Absence notification added to happen in X days: " + daysBeforeNotification);
		}
	}
	
	private void ScheduleTestNotifcation()
	{
		float fireDate = UtilScript.CurrentUnixTime() + 1*60; // should come 1 minutes later
		string message = "This is a test notification. It only shows in Test Mode.";
			
		nativeBridge.AddNotification(fireDate, message, 1);
	}

	#endregion

	#region Public Methods
	
	public bool IsLocalNotificationsEnabled() {
		return KeychainPrefs.GetInt(KEYCHAIN_ENABLED_KEY) == 1;
	}

	public void SetLocalNotificationsEnabled(bool value) {
		KeychainPrefs.SetInt(KEYCHAIN_ENABLED_KEY, (value ? 1 : 0));
		RescheduleNotifications();
	}

	#endregion
}
