/*
 * Represents one road tile. It is hidden at load unless its name contains "Starter", and AddToRoad
 * snaps it onto the previous tile's end point and shows it on the ground layer. It then polls
 * until the player is far enough past it and hands itself to RoadTileManager.RemoveTile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RoadCollider : MonoBehaviour
{
  public const string DEFAULT = "default";

  public GameObject startPoint;
  public GameObject endPoint;

  public string terrainName = DEFAULT;
  public bool addTrees = false;
  public bool isStarterTile = false;
  public bool isIntersection = false; //the intersection isn't in the pool of tiles
  public bool isTransition = false;
  public RoadTileManager manager;
  public bool isPooled = true;
  public GameObject playerObject;
  
  private int groundLayer;
  private List<MeshManageObject> meshesManaged = new List<MeshManageObject>();
  private Renderer[] renderers;
  
  void Awake()
  { 
    groundLayer = LayerMask.NameToLayer("GroundPhysx");
    
    renderers = GetComponentsInChildren<Renderer>();
    if(!name.Contains("Starter"))
      EnableRenderers(false);
  }
  
  public void EnableRenderers(bool on)
  {
    foreach(Renderer r in renderers)
    {
      // Renderers using Default-Diffuse are never toggled. Those with RemoveForLowQty change only
      // at HIGH quality; all others always change.
      if(r.sharedMaterial.name == "Default-Diffuse")
        continue;
        
      RemoveForLowQty rl = r.gameObject.GetComponent<RemoveForLowQty>();
      if( (rl == null || QualitySet.currentQuality == QualitySet.QualityLevel.HIGH))
        r.enabled = on;
    }
  }
  
  public bool IsDefault()
  {
    return (terrainName == DEFAULT);
  }
  
  /**
   *
   * THIS IS THE FUNCTION THAT IS CALLED WHEN THE TILE SHOULD BE REMOVED
   *
   **/
  public IEnumerator CheckForRemoval()
  {
    if(this == null)
      yield break;
    
      // The road runs toward +x. With distancePastCarB4Remove at 240, a tile at x = 100 is removed
      // once the player passes x = 340, checked every half second.
      while((playerObject.transform.position.x-manager.distancePastCarB4Remove) < transform.position.x)
      {
        yield return new WaitForSeconds(0.5f);
        if(this == null)
          yield break;
      }
    
      manager.RemoveTile(this);
      EnableRenderers(false);
  }

  /**
   *
   * ADDING THE TILE TO THE "ACTIVE BUILD"
   *
   **/
  public void AddToRoad(RoadCollider previous, bool isFirstTunnel= false)
  {
    Vector3 previousEndPos = previous.GetEndPoint();
    Vector3 currentStartPos = startPoint.transform.localPosition;
    
    if(isFirstTunnel)
      transform.position = (previousEndPos - currentStartPos) + new Vector3(manager.lastScene.firstTunnelXOffset,0,0);
    else
      transform.position = previousEndPos - currentStartPos;

    
    UtilScript.SetLayerRecursively(gameObject, groundLayer);
    EnableRenderers(true);
    
    // Started by name on this tile, so Kill's StopAllCoroutines ends it.
    StartCoroutine("CheckForRemoval");
  }
  
  public Vector3 GetEndPoint()
  {
    return endPoint.transform.position;
  }
  
  public void Kill()
  {
    StopAllCoroutines();
    Destroy(gameObject);
  }
}
