/*
 * Per-scene settings read by RoadTileManager: resource paths for terrains, starter and transition
 * tiles and music, plus fog, outfits and tunnel offset.
 */
using UnityEngine;

public class SceneInfo : MonoBehaviour 
{
  public string sceneName;
  public string[] pathsToTerrainInfo;
  public string pathToStarterTile;
  public string pathToTransitionTile;
  public BearOutfits.OutfitName defaultBearOutfit;
  public BearOutfits.OutfitName[] allowedOutfits;
  public Color fogColor;
  public float firstTunnelXOffset = -20;
  public string pathToMusic = "Track1";
  public float musicVol = 0.3f;
}
