/*
 * Pools hat transforms by HatType. Awake groups every child Hat into per-type lists, the Get
 * methods remove and hand out the first entry of a list, and ReturnHat appends a hat back.
 */
using UnityEngine;
using System.Collections.Generic;

public class HatPool : MonoBehaviour 
{
	public static HatPool instance;
	
	public enum HatType
	{
		None,
		CowboyHat,
		PandaHat,
		Hook,
		RoadWarriorShoulderL,
		RoadWarriorShoulderR,
		Mohawk,
		Feather,
		BikerShades,
		GangsterHat,
		LumberJack,
		PandaNecklace,
		Mobster,
		CheerleaderBraceletL,
		CheerleaderBraceletR,
		BlackSwanMask,
		CheerleaderHair,
		OutbackHat,
		Pharaoh,
		Anubis,
		BossForest,
	};
	
	/// <summary>
	/// Only types with a child Hat at Awake get a key; ReturnHat indexes without checking, so any
	/// other type throws KeyNotFoundException.
	/// </summary>
	private Dictionary <HatType, List <Transform>> hatDict = new Dictionary <HatType, List <Transform>>();
	private HatType currentType;
	
	private void Awake () 
	{
		instance = this;
		foreach (Hat h in GetComponentsInChildren<Hat>())
		{
			HatType type = h.myType;
			if (hatDict.ContainsKey(type))
			{
				hatDict[type].Add (h.transform);
			}
			else
			{
				List<Transform> newList = new List<Transform>();
				newList.Add (h.transform);
				hatDict.Add (type, newList);
			}
		}
		
	}
	
	void Start () 
	{
		
	}
	
	public Transform GetHat ()
	{
		// Returns null when the current type has no key or its list is empty.
		if (hatDict.ContainsKey (currentType))
		{
			if (hatDict[currentType].Count > 0)
			{
				Transform t = hatDict[currentType][0];
				hatDict[currentType].RemoveAt(0);
				return t;
			}
		}
		return null;
	}
	
	public void ReturnHat (Transform hat)
	{
		hatDict[hat.GetComponent<Hat>().myType].Add (hat);
	}
	
	public Transform GetSpecificHat (HatType type)
	{
		if (hatDict.ContainsKey (type))
		{
			if (hatDict[type].Count > 0)
			{
				Transform t = hatDict[type][0];
				hatDict[type].RemoveAt(0);
				return t;
			}
		}
		return null;
	}
	
	public EnemyExtraBikeBear GetExtraBear()
	{
		// Returns the first child bear found without removing it, so repeated calls give the same
		// one.
		EnemyExtraBikeBear[] bears = GetComponentsInChildren<EnemyExtraBikeBear>();
		if (bears != null && bears.Length > 0)
		{
			return bears[0];
		}
		return null;
	}
}
