// Stand-in for the Prime31 Flurry analytics plugin (Android): the session start and every event are recorded.
using System.Collections.Generic;

/// <summary>
/// Keeps the API key and each logged event in memory instead of sending them to Flurry.
/// </summary>
public static class FlurryAndroid
{
	public class LoggedEvent
	{
		public string name;
		public Dictionary<string, string> parameters;
		public bool timed;
	}

	public static string apiKey;
	public static readonly List<LoggedEvent> loggedEvents = new List<LoggedEvent>();

	public static void onStartSession(string apiKey, bool initializeAppCircle, bool enableAds)
	{
		FlurryAndroid.apiKey = apiKey;
		UnityEngine.Debug.Log("FlurryAndroid - session started");
	}

	public static void logEvent(string eventName, bool isTimed = false) { logEvent(eventName, null, isTimed); }

	public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
	{
		loggedEvents.Add(new LoggedEvent { name = eventName, parameters = parameters, timed = isTimed });
	}

	public static void endTimedEvent(string eventName) { }
}
