// Stand-in for the Android local-notification plugin (AndroidNotification, AndroidNotificationBinding): notifications
// added are held until CommitNotifications schedules them (one per id; a later one with the same id replaces it);
// PurgeNotifications cancels everything. The scheduled list can be read back.
using System.Collections.Generic;

public class AndroidNotification
{
	public int notificationId;
	/// <summary>Milliseconds from now until the notification fires.</summary>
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
		}
		added.Clear();
	}

	public static void PurgeNotifications()
	{
		added.Clear();
		scheduled.Clear();
	}
}
