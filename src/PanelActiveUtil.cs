/*
 * Notifies observers registered on an ancestor PanelActiveUtil when its object is enabled or
 * disabled. The call is deferred with a zero-delay Invoke, and repeated toggles before it runs
 * collapse into one notification. That notification carries the active state at the moment it
 * runs.
 */
using System;
using UnityEngine;

public class PanelActiveUtil : MonoBehaviour
{
	Action<bool> observers = delegate {};
	
	bool sendingNotification;
	
	public static void AddObserver(GameObject gameObject, Action<bool> observer)
	{
		PanelActiveUtil panelActiveUtil = NGUITools.FindInParents<PanelActiveUtil>(gameObject);
		
		if(panelActiveUtil == null)
		{
			Debug.LogError("Unable to find PanelActiveUtil in parents");
			return;
		}
		
		// Removing before adding keeps a delegate from being subscribed twice.
		panelActiveUtil.observers -= observer;
		panelActiveUtil.observers += observer;
	}
	
	public static void RemoveObserver(GameObject gameObject, Action<bool> observer)
	{
		PanelActiveUtil panelActiveUtil = NGUITools.FindInParents<PanelActiveUtil>(gameObject);
		
		if(panelActiveUtil == null)
		{
			return;
		}
		
		panelActiveUtil.observers -= observer;
	}
	
	void OnEnable()
	{
		// The flag keeps a second Invoke from being queued while one is pending.
		if(sendingNotification == false)
		{
			Invoke("NotifyObservers",0f);
			sendingNotification = true;
		}
	}
	
	void OnDisable()
	{
		if(sendingNotification == false)
		{
			Invoke("NotifyObservers",0f);
			sendingNotification = true;
		}
	}
	
	void NotifyObservers()
	{
		sendingNotification = false;
		observers(gameObject.active);
	}
}
