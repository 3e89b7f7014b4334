using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Per-terrain data on a terrain prefab that a SceneInfo lists: the tiles of the terrain, its
/// background texture, how the road may bend and where enemies may come from.
/// </summary>
public class TerrainInfo : MonoBehaviour
{
	/// <summary>
	/// Sides enemies may drive in from. LEFT is negative z, RIGHT is positive z; NONE means only
	/// from behind on the road.
	/// </summary>
	public enum SpawnOrigin
	{
		BOTH,
		LEFT_ONLY,
		RIGHT_ONLY,
		NONE
	}

	public enum AllowedBending
	{
		ALL,
		SIDE_ONLY,
		UP_DOWN_ONLY,
		NONE
	}

	public string terrainName = RoadCollider.DEFAULT;
	/// <summary>
	/// Path under Resources/Textures of the background used while this terrain shows.
	/// </summary>
	public string bgTexturePath;
	public List<RoadCollider> tilesToAdd = new List<RoadCollider>();
	public AllowedBending allowedBending = AllowedBending.ALL;
	public SpawnOrigin possibleSpawnOrigin = SpawnOrigin.BOTH;
	public bool canSpawnOnRoad = true;
	/// <summary>
	/// Height above the road at which side enemies appear, e.g. on raised banks.
	/// </summary>
	public float spawnHeight = 0f;
}
