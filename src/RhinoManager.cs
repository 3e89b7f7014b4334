using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RhinoManager : MonoBehaviour
{
	public static RhinoManager instance;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		UpdateArmoredTruck();
	}

	public void UpdateArmoredTruck()
	{
		StartCoroutine(UpdateArmoredTruckRoutine());
	}

	IEnumerator UpdateArmoredTruckRoutine()
	{
		// delete the pre-existing rhino truck
		if (CoinGoblin.truckInstance != null)
		{
			CoinGoblin.truckInstance.SafeDestroy();
		}

		// wait for the previous one to be deleted
		yield return new WaitForEndOfFrame();

		// create a new Armored Truck example prefab named, ex, CoinGoblinRhinoTruck_Med (level MED)
		GameObject prefab = (GameObject)Resources.Load("ArmoredTruckPrefabs/CoinGoblinRhinoTruck_" + RoadTileManager.instance.GetCurrentSceneInfo().sceneName, typeof(GameObject));
		GameObject truckObj = ((GameObject)Object.Instantiate(prefab));

		// fix its position
		truckObj.transform.parent = transform;
		// The new truck is parked 1000 units below its parent, out of view until something else
		// moves it.
		truckObj.transform.localPosition = new Vector3(0f, -1000f, 0f);
	}
}
