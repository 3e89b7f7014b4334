/*
 * Exposes one diffusion cell's coordinates, colour and scent, filled by VisualDiffusion.
 */
using UnityEngine;

public class CollabDiffusionVisTile : MonoBehaviour {
  public int x;
  public int y;
  public Vector3 localPos;
  public Color c;
  public float scent;

	void Start () {
	
	}
	
	void Update () {
	
	}
}
