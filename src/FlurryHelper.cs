/*
 * Static wrappers that send sessions and events to the Flurry Android plugin, using the key from
 * ApiKeys.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlurryHelper
{
	public static void initSession()
	{
		FlurryAndroid.onStartSession(ApiKeys.Instance.FLURRY_KEY(),true,false);
		
	}
	public static void logEvent(string eventName)
	{
		FlurryAndroid.logEvent(eventName);

	}
	public static void logEvent(string eventName, Dictionary<string, string> parameters)
	{
		// parameters must not be null, and an empty dictionary logs a plain untimed event.
		if (parameters.Count > 0) {
			FlurryAndroid.logEvent(eventName, parameters,false);
		} else {
			FlurryAndroid.logEvent(eventName, false);
		}
	}
	public static void startTimedEvent(string eventName)
	{
		// The true flag marks the event as timed until endTimedEvent closes it by name.
		FlurryAndroid.logEvent(eventName, true);

	}
	public static void endTimedEvent(string eventName)
	{
		FlurryAndroid.endTimedEvent(eventName);
	}
}
