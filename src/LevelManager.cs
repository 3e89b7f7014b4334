/*
 * Declares a private set of prefab and tile resource path fields; Start has no body.
 */
using UnityEngine;

public class LevelManager : MonoBehaviour {

	private class LevelAssets {
		public string bearPrefabPath;
		
		public string cratePrefabPath;
		
		public string bossPrefabPath;
		
		public string bearTruckPrefabPath;
		
		public string playerTruckPrefabPath;
		
		public string tilesPath;
	}

	void Start () {
		
	}
	
}
