// Stand-in for the Android local-notification plugin (AndroidNotification, AndroidNotificationBinding): notifications
// added are held until CommitNotifications schedules them (one per id; a later one with the same id replaces it);
// PurgeNotifications cancels everything. The scheduled list can be read back; each one scheduled is logged.
using System.Collections.Generic;

public class AndroidNotification
{
	public int notificationId;
	/// <summary>When the notification fires, in milliseconds (LocalNotificationManager gives Unix time).</summary>
	public long notifyTime;
	public string title;
	public string tickerText;
	public string alertBody;
}

public static class AndroidNotificationBinding
{
	static readonly List<AndroidNotification> added = new List<AndroidNotification>();
	public static readonly List<AndroidNotification> scheduled = new List<AndroidNotification>();

	public static void AddNotification(AndroidNotification notification) { added.Add(notification); }

	public static void CommitNotifications()
	{
		foreach (AndroidNotification notification in added)
		{
			scheduled.RemoveAll(n => n.notificationId == notification.notificationId);
			scheduled.Add(notification);
			UnityEngine.Debug.Log("AndroidNotificationBinding - scheduled #" + notification.notificationId + " for " + notification.notifyTime + " ms: " + notification.alertBody);
		}
		added.Clear();
	}

	public static void PurgeNotifications()
	{
		added.Clear();
		scheduled.Clear();
	}
}
