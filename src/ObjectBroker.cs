/*
 * Type-keyed service locator. Objects register themselves, and later callers fetch them by type
 * through static helpers. Both helpers find the GameObject named ObjectBroker, a name that Awake
 * gives to the broker's own object.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ObjectBroker : MonoBehaviour
{
	Dictionary<System.Type, UnityEngine.Object> instances = new Dictionary<System.Type, UnityEngine.Object>();
	
	void Awake()
	{
		gameObject.name = "ObjectBroker";
	}

	public void RegisterType(UnityEngine.Object obj)
	{
		// Keyed by GetType, so a later object of the same type replaces the earlier one, and a
		// subclass is found only when requested by its own exact type.
		instances[obj.GetType()] = obj;
	}
	
	public T GetInstance<T> () where T : UnityEngine.Object
	{
		if (instances.ContainsKey(typeof(T)))
		{
			return (T)instances[typeof(T)];
		}
		
		return null;
	}

	public static void Register(UnityEngine.Object obj)
	{
		GameObject broker = GameObject.Find("ObjectBroker");
		if(broker != null)
		{
			broker.GetComponent<ObjectBroker>().RegisterType(obj);
		}
		else
		{
			Debug.LogWarning("You should add a ObjectBroker to your scene if you want to use this for finding objects, tried adding: " + obj.name);
		}
	}
	
	public static T Get<T> () where T : UnityEngine.Object
	{
		// GameObject.Find searches the scene on every call and only finds active objects.
		GameObject broker = GameObject.Find("ObjectBroker");
		if(broker != null)
		{
			return broker.GetComponent<ObjectBroker>().GetInstance<T>();
		}

		Debug.LogWarning("You should add a ObjectBroker to your scene if you want to use this for finding objects");
		
		return null;
	}
}
