/*
 * Builds an endless road along +x from pooled tile instances grouped by terrain, using the scene
 * saved in preferences. Start registers child SceneInfo objects and calls SetScene, which persists
 * the choice. For a new scene it destroys the old pools, instantiates the scene's TerrainInfo,
 * starter and transition prefabs, shuffles the terrain order and refills the pools, ending in
 * Reset. CheckForNewTile then appends tiles ahead of the player, and each tile hands itself to
 * RemoveTile once far behind. AllowTerrainSwap followed by CheckTerrainSwap moves to the next
 * terrain in the shuffled order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RoadTileManager : MonoBehaviour 
{
  public Material skyBackgroundMat;
  private Texture2D bgTexture = null;
  
  #region instance member declarations
  /// <summary>
  /// Only the first manager to wake sets this; Reset reaches the starter tile through it.
  /// </summary>
  public static RoadTileManager instance;
  
 
  /// <summary>
  /// LoadSceneTiles overwrites this with the scene's terrain names in load order. Reset needs a
  /// tile pool named "default".
  /// </summary>
  private string[] terrains = new string[]{ "tunnel", "corn", "cliff", "canyon", "default" }; //if this gets updated, pass it to terrain info array, MUST HAVE 'default' in it   
  
  private List<string> terrainsAvail = new List<string>();
  
  private RoadCollider intersectionTile;
  private bool useDifferentTiles = false;

  public RoadCollider transitionTile; //set in manager
  public RoadCollider starterTile;
  public RoadCollider lastAddedTile = null, secondLastAddedTile = null;
  public string lastTerrainName = null, lastSceneName = null;
  public SceneInfo lastScene = null;
  private float xOfLastTileAdded=0;
  /// <summary>
  /// Holds pooled tiles of the current terrain that are not on the road; AddNextTile draws from
  /// here.
  /// </summary>
  private List<RoadCollider> roadTilesAvail = new List<RoadCollider>();
  private List<RoadCollider> roadTilesActive = new List<RoadCollider>();
  
  private string currentTerrainName = RoadCollider.DEFAULT;
  //amount that we want to build ahead of the agent
  private float buildAheadDistance = 20.0f;
  public GameObject playerObject;
  
  
  
  /// <summary>
  /// The distance along x the player must travel past a tile's origin before
  /// RoadCollider.CheckForRemoval returns the tile here.
  /// </summary>
  public float distancePastCarB4Remove = 240;
  
  
  public string currentScene;
  private int ignoreLayer;
  private TurningManager turnMgr;
  
  // the tile addition animation
  public Vector3 dropTileVector = new Vector3(5,-10,0);
  public Vector3 rotateTileTo = new Vector3(0,0,15);
  public float dropTileTime = 3.0f;
  
  #endregion
  
  private Dictionary<string, List<RoadCollider>> tilePoolsDictionary = new Dictionary<string, List<RoadCollider>>();
  private Dictionary<string, TerrainInfo> terrainInfoDictionary = new Dictionary<string, TerrainInfo>();
  private Dictionary<string, SceneInfo> sceneInfoDictionary = new Dictionary<string, SceneInfo>();
  
  #region mono functions
  void Awake()
  {
    if(instance == null)
      instance = this;
    
    ignoreLayer = LayerMask.NameToLayer("Ignore");
    
    // Defaults to "default". GetCurrentSceneInfo indexes this name directly, so a SceneInfo with
    // that name must exist.
    currentScene = KeychainPrefs.GetString(SaveGame.sceneParam, "default");
  }
  
  private int terrainIdx = 0;

	void Start () 
  {
    if(!playerObject)
      Debug.LogError("NEED A PLAYER OBJECT ASSIGNED TO ROADTILEMANAGER");
    turnMgr = Truck.instance.GetComponent<TurningManager>();
    //Load all the scene info
    foreach(SceneInfo si in GetComponentsInChildren<SceneInfo>())
    {
      Debug.Log("Found scene info for: " + si.sceneName);
      // Scene names must be unique among child SceneInfo objects, because Add throws on a
      // duplicate.
      sceneInfoDictionary.Add(si.sceneName, si);
    }
    
    SetScene(currentScene);
    StartCoroutine("CheckForNewTile");
    RenderSettings.fogColor = GetCurrentSceneInfo().fogColor;
	}
	
  /// <summary>
  /// After 30 seconds, forces a terrain swap every 10 seconds by raising the flag CheckTerrainSwap
  /// requires.
  /// </summary>
  private IEnumerator ForceTerrainSwap()
  {
    yield return new WaitForSeconds(30);
    Debug.Log("ForceTerrainSwap");
    while(true)
    {
    yield return new WaitForSeconds(10);
    Debug.Log("ForceTerrainSwap - do it now");
      useDifferentTiles = true;
      CheckTerrainSwap();
    }
  }
  
  public SceneInfo GetCurrentSceneInfo()
  {
    return sceneInfoDictionary[currentScene];
  }
  
  public void SetScene(string sceneName)
  {
    // An unknown name only logs an error; the current scene, its tiles and the saved preference
    // stay as they were.
    if(sceneInfoDictionary.ContainsKey(sceneName))
    {
      //switch music
      SoundManager.instance.LoadRandomMusic(sceneInfoDictionary[sceneName].pathToMusic);
      SoundManager.instance.PlayMenuLoop();
      //music volume
      SoundManager.instance.musicSource.volume = sceneInfoDictionary[sceneName].musicVol;
      
      //save as current scene - do it in the 1 place
      currentScene = sceneName;
      KeychainPrefs.SetString(SaveGame.sceneParam, sceneName);
      
    
      //load the new set of tiles, possibly defaults
      LoadSceneTiles(sceneInfoDictionary[sceneName]);
    }
    else
      Debug.LogError("CANNOT LOAD SCENE - " + sceneName);
   
  }
  
  //loads the prefabs in the order presented by the SceneInfo
  private void LoadSceneTiles(SceneInfo sceneToLoad)
  {
    // Reselecting the current scene keeps pools and tiles, although SetScene has already reloaded
    // the music.
    if(sceneToLoad.sceneName == lastSceneName)
    {
      Debug.Log("Scene hasn't changed, no reloading");
      return;
    }
    Debug.Log("Scene changed from '" + lastSceneName + "' to " + sceneToLoad.sceneName);
    
    ClearTilePool();
    
    lastSceneName = sceneToLoad.sceneName;
    lastScene = sceneToLoad;
    
    List<string> terrainsInScene = new List<string>();
    foreach(string pathToTerrainInfoInstance in sceneToLoad.pathsToTerrainInfo)
    {
      GameObject terrainToInstantiate = Resources.Load(pathToTerrainInfoInstance, typeof(GameObject)) as GameObject;
      // Missing prefabs are skipped. When two TerrainInfo objects share a name, only the first is
      // registered and listed.
      if(terrainToInstantiate != null)
      {
        terrainToInstantiate = Instantiate(terrainToInstantiate) as GameObject;
        TerrainInfo ti = terrainToInstantiate.GetComponent<TerrainInfo>();
        
        ti.transform.parent = transform;
        if(!terrainInfoDictionary.ContainsKey(ti.terrainName))
        {
          terrainInfoDictionary.Add(ti.terrainName, ti);
          terrainsInScene.Add(ti.terrainName);
        }
      }
    }
    terrains = terrainsInScene.ToArray();
    
    //handle starter tile
    GameObject starterTileToInstantiate = (Resources.Load(sceneToLoad.pathToStarterTile, typeof(GameObject))) as GameObject;
    starterTileToInstantiate = Instantiate(starterTileToInstantiate, Vector3.zero, Quaternion.identity) as GameObject;
    starterTileToInstantiate.transform.parent = transform;
    starterTile = starterTileToInstantiate.GetComponent<RoadCollider>();
    
    //handle transition tile
    GameObject transitionTileToInstantiate = (Resources.Load(sceneToLoad.pathToTransitionTile, typeof(GameObject)) as GameObject);
    transitionTileToInstantiate = Instantiate(transitionTileToInstantiate, Vector3.zero, Quaternion.identity) as GameObject;
    transitionTileToInstantiate.transform.parent = transform;
    transitionTile = transitionTileToInstantiate.GetComponent<RoadCollider>();
    // The transition tile is wired here because InitializeTilePool only wires tiles listed by a
    // TerrainInfo.
    transitionTile.manager = this;
    transitionTile.playerObject = playerObject;

    ReloadTerrainList();
    
    InitializeTilePool();
  }
  
  public void ClearTilePool()
  {
    // Reverses InitializeTilePool. Bendy materials come off every child renderer not named with
    // "Sphere", then all pooled, available, active, starter and transition tiles are killed and
    // the TerrainInfo objects destroyed.
    QualitySet.instance.ClearDisableOnLow();
    
    foreach(Renderer r in GetComponentsInChildren<Renderer>())
    {
    if(!r.gameObject.name.Contains("Sphere"))
        turnMgr.RemoveBendyMat(r.material);
    }
    
    //Destroy game objs
    foreach(KeyValuePair<string, List<RoadCollider>> cornPairs in tilePoolsDictionary)
    {
      foreach(RoadCollider rc in cornPairs.Value)
        rc.Kill();
    }
    tilePoolsDictionary.Clear();
    
    //we need to destroy the terraininfo objects, and remove them from the dictionary
    foreach(KeyValuePair<string, TerrainInfo> cornPair in terrainInfoDictionary)
    {
      Destroy(cornPair.Value.gameObject);
    }
    terrainInfoDictionary.Clear();
    
    foreach(RoadCollider rc in roadTilesAvail)
    {
      if(rc != null)
        rc.Kill();
    }
    roadTilesAvail.Clear();
    
    foreach(RoadCollider rc in roadTilesActive)
    {
      if(rc!=null)
        rc.Kill();
    }
    roadTilesActive.Clear();
    
    if(starterTile != null)
      starterTile.Kill();
    if(transitionTile != null)
      transitionTile.Kill();
  }
  
  public void InitializeTilePool()
  {
    //Instantiate all tiles in the terrainInfoDictionary, activate their containing game objs, add them to their respective lists
    foreach(TerrainInfo ti in terrainInfoDictionary.Values)
    {
      foreach(RoadCollider tileInfo in ti.tilesToAdd)
      {
        // Makes one copy per listed prefab, parked on the ignore layer. Copies are grouped by the
        // tile's own terrainName, not the TerrainInfo's.
        GameObject newTileGo = Instantiate(tileInfo.gameObject, Vector3.zero, Quaternion.identity) as GameObject; //might need to instantiate above the offscreen
        newTileGo.transform.parent = transform;
        
        RoadCollider newTile = newTileGo.GetComponent<RoadCollider>();
        UtilScript.SetLayerRecursively(newTileGo, ignoreLayer);
        
        if(!tilePoolsDictionary.ContainsKey(newTile.terrainName))
          tilePoolsDictionary.Add(newTile.terrainName, new List<RoadCollider>());
        
        tilePoolsDictionary[newTile.terrainName].Add(newTile);
        
        newTile.manager = this;
        newTile.playerObject = playerObject;
      }
    }
    
    foreach(Renderer r in GetComponentsInChildren<Renderer>())
    {
      if(!r.gameObject.name.Contains("Sphere"))
        turnMgr.AddBendyMat(r.material);
    }
    
    Reset();
  }
  
   //set new terrains, make new list
  private void ReloadTerrainList()
  {
    // Shuffles by drawing without replacement: with three terrains, it picks from 3, then from 2,
    // then takes the last.
    terrainsAvail.Clear();
    List<string> allTerrainStrs = new List<string>(terrains);
    for(int i = 0; i < terrains.Length; ++i)
    {
      int rnd = Random.Range(0, allTerrainStrs.Count);
      terrainsAvail.Add(allTerrainStrs[rnd]);
      allTerrainStrs.RemoveAt(rnd);
    }
  }
 
  public void AllowTerrainSwap()
  { 
    useDifferentTiles = true;
  }
 
  public void CheckTerrainSwap()
  {
    //only do this if the palette has been knocked off
    if(!useDifferentTiles)
      return;
    
    // Each AllowTerrainSwap permits exactly one switch.
    useDifferentTiles = false;
    
    // After the last terrain, reshuffles and restarts at 0, so every terrain appears once per
    // round.
    if(terrainIdx >= terrainsAvail.Count)
    {
      terrainIdx = 0;
      ReloadTerrainList();
    }
      
      SwitchToTerrain(terrainsAvail[terrainIdx], true);
      terrainIdx++;
  }
  
  //use this method to force a specific terrain - SwitchesToTerrain which relies on an incrementing terrainIdx
  public void ForceTerrain(string terrainName)
  {
    // Takes the last index holding terrainName. If none matches, terrainIdx is unchanged and the
    // next terrain in order is used.
    for(int i = 0; i < terrainsAvail.Count;++i)
    {
      if(terrainsAvail[i] == terrainName)
        terrainIdx = i;
    }
    
    SwitchToTerrain(terrainsAvail[terrainIdx], true);
		// Advances the index so CheckTerrainSwap continues with the following terrain.
		terrainIdx++;
  }
  
  public void Reset()
  {
    terrainIdx = 0;
    currentTerrainName = RoadCollider.DEFAULT;
    
    //remove all the active tiles
    RoadCollider[] activeTiles = roadTilesActive.ToArray();
    foreach(RoadCollider t in activeTiles)
    {
      RemoveTile(t);
    }
    
    //switch to the default road
    SwitchToTerrain(RoadCollider.DEFAULT, false);
    // RemoveTile leaves the starter where it is, so it is reused in place as the first tile. Its
    // removal check runs as a coroutine of this manager rather than of the tile.
    instance.starterTile.gameObject.SetActiveRecursively(true);
    roadTilesActive.Add(starterTile);
    starterTile.playerObject = playerObject;
    starterTile.manager = this;
    StartCoroutine(starterTile.CheckForRemoval());
    starterTile.EnableRenderers(true);
    lastAddedTile = starterTile;
    
    // Appends four tiles immediately; CheckForNewTile adds more as the player advances.
    AddNextTile();
    AddNextTile();
    AddNextTile();
    AddNextTile();
  }
  
  public bool IsLastTileCornField()
  {
    return (lastAddedTile.terrainName=="corn");
  }
  
  public float NextTileXDistFromTruck()
  {
    return lastAddedTile.transform.position.x - Truck.instance.transform.position.x;
  }

  public TerrainInfo.AllowedBending GetLastTileAllowedBending()
  {
    TerrainInfo ti;
    if(terrainInfoDictionary.ContainsKey(lastAddedTile.terrainName))
    {
      ti = terrainInfoDictionary[lastAddedTile.terrainName];
      return ti.allowedBending;
    }
    return TerrainInfo.AllowedBending.NONE;//in case something goes poorly so we don't allow all units to bend
  }
  
  /// <summary>
  /// Unlike GetCurrentTerrainInfo, this always uses the newest tile's terrain.
  /// </summary>
  public bool CurrTerrainSpawnsOnRoad()
  {
    if(terrainInfoDictionary.ContainsKey(lastAddedTile.terrainName))
      return terrainInfoDictionary[lastAddedTile.terrainName].canSpawnOnRoad;
    return false;
  }
  
  public TerrainInfo.SpawnOrigin GetCurrTerrainSpawnOrigin()
  {
    TerrainInfo ti = GetCurrentTerrainInfo();
    return ti.possibleSpawnOrigin;
  }
  
  private TerrainInfo GetCurrentTerrainInfo()
  {
    // The newest tile's terrain counts as current once its origin is under 30 ahead of the truck,
    // e.g. tile at 100 and truck at 80 (20). Otherwise the tile before it is used, falling back to
    // "default".
    if(NextTileXDistFromTruck() < 30.0f && terrainInfoDictionary.ContainsKey(lastAddedTile.terrainName))
    {
       return terrainInfoDictionary[lastAddedTile.terrainName];
    }
    else if(terrainInfoDictionary.ContainsKey(secondLastAddedTile.terrainName))
    {
       return terrainInfoDictionary[secondLastAddedTile.terrainName];
    }
    else
    {
       return terrainInfoDictionary["default"];
    }
  }
  
  private IEnumerator ForceHillDelay()
  {
    // The flag is raised at once; the hill itself comes 6–7 seconds later.
    TurningManager.isWaitingToForceHill = true;
      yield return new WaitForSeconds(Random.Range(6.0f,7.0f));//make it delay longer so there's more air time
    Truck.instance.GetComponent<TurningManager>().ForceHill();
  }
  
  public float GetCurrentSpawnHeight()
  {
    return GetCurrentTerrainInfo().spawnHeight;
  }
  
  public void SwitchToTerrain(string newTerrain, bool useTransition = false)
  {
    lastTerrainName = newTerrain;
    
    // - A little hack to force the hills AFTER we switch terrains
    StartCoroutine(ForceHillDelay());
    
    currentTerrainName = newTerrain;
     
    // Rebuilds the available list from the terrain's pooled tiles not on the road, and throws if
    // no pool has that name. A non-pooled isIntersection tile becomes the intersection tile; if
    // none exists, the previous one is kept.
    roadTilesAvail.Clear();
    bool foundInter = false;
      
    foreach(RoadCollider rc in tilePoolsDictionary[currentTerrainName])
    {
      if(rc.isPooled)
      {
        if(!roadTilesActive.Contains(rc))
          roadTilesAvail.Add(rc);
      }
      else if(rc.isIntersection)
      {
        intersectionTile = rc;
        foundInter = true;
      }
    }
    
    if(terrainInfoDictionary.ContainsKey(currentTerrainName))
    {
      //change out the background texture
      Texture2D newTexture = Resources.Load("Textures/" + terrainInfoDictionary[newTerrain].bgTexturePath, typeof(Texture2D)) as Texture2D;
      if(newTexture != null)
      {
        // Swaps the texture only when its name differs, unloading the old one after clearing it
        // from the material.
        if(bgTexture == null || newTexture.name != bgTexture.name)
        {
          skyBackgroundMat.mainTexture = null;
          Resources.UnloadAsset(bgTexture);
          bgTexture = newTexture;
          skyBackgroundMat.mainTexture = bgTexture;
        }
      }
      
      
    }
    
    if(roadTilesAvail == null || roadTilesAvail.Count == 0)
      Debug.LogError("NEED SOME TILES DROPPED INTO ARRAY IN ROADTILEMANAGER OF TYPE: " + currentTerrainName);
      
    if(!foundInter)
      Debug.LogError("NO INTERSECTION TILE OF TYPE: " + currentTerrainName);
    
    if(intersectionTile == null)
      Debug.LogError("NO INTERSECTION TILE TO SPAWN RHINOS ON");
      
    // Tunnel terrains start with one of their own tiles; other terrains are entered through the
    // scene's single transition tile.
    if(useTransition)
    {
      if(newTerrain.ToLower().Contains("tunnel"))
      {
        AddNextTile();
      }
      else
      {
        AddNextTile(transitionTile);
      }
    }
  }
  
  public IEnumerator CheckForNewTile()
  {
    while(true)
    {
      // Adds at most one tile per 0.1 seconds once the player is within 20 of the newest tile's
      // origin. With that origin at 60, this starts once the player passes x = 40.
      if(playerObject.transform.position.x  > (xOfLastTileAdded - buildAheadDistance))
      {
        AddNextTile();
      }
      yield return new WaitForSeconds(0.1f);
    }
  }
  
  public void RemoveTile(RoadCollider roadTile)
  {
    UtilScript.SetLayerRecursively(roadTile.gameObject, ignoreLayer);
    
    Vector3 oldLocalPos = roadTile.gameObject.transform.localPosition;
    // Non-starter tiles are hidden by dropping them 100 below at local x 0. The starter stays in
    // place so Reset can reuse it.
    if(!roadTile.isStarterTile)
    {
      oldLocalPos.y -= 100.0f;//just hide the tile
      oldLocalPos.x = 0;
    }
    roadTile.gameObject.transform.localPosition = oldLocalPos;
    
    if(roadTilesActive.Contains(roadTile))
    {
      roadTilesActive.Remove(roadTile);
      if(roadTile.isPooled)
      {
        // Tiles of an earlier terrain stay unavailable until SwitchToTerrain collects them when
        // that terrain returns.
        if(roadTile.terrainName == lastTerrainName)
          roadTilesAvail.Add(roadTile);
      }
    }
  }
  
  public RoadCollider AddNextTile(RoadCollider tileToAdd = null, bool isFirstTunnel = false)
  {
    // Updating the history first makes secondLastAddedTile the tile this one attaches to.
    secondLastAddedTile = lastAddedTile;
  
    RoadCollider prevTile = lastAddedTile;
    if(secondLastAddedTile == null)
      secondLastAddedTile = prevTile;
    
    // Picks at random from roadTilesAvail; if that list is empty, the lookup throws.
    if(tileToAdd == null)
      tileToAdd = GetRandomTile(prevTile);
    
    // Keeps an active tile from being picked again until RemoveTile returns it.
    if(roadTilesAvail.Contains(tileToAdd))
      roadTilesAvail.Remove(tileToAdd);
    roadTilesActive.Add(tileToAdd);
    
    lastAddedTile = tileToAdd;
    tileToAdd.AddToRoad(prevTile, isFirstTunnel);
    xOfLastTileAdded = tileToAdd.transform.position.x;
    
    return tileToAdd;
  }
  
  public RoadCollider AddIntersectionTile()
  {
    // Appends the intersection tile last found by SwitchToTerrain.
    return AddNextTile(intersectionTile);
  }
  
  private RoadCollider GetRandomTile(RoadCollider prevTile)
  {
    return roadTilesAvail[Random.Range( 0, roadTilesAvail.Count)];
  }
  #endregion
}
