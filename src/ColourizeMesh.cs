/*
 * Paints every vertex of the assigned mesh one colour, picked at random from possibleColours, each
 * time ColourMeshRandomly runs.
 */
using UnityEngine;

public class ColourizeMesh : MonoBehaviour {
	
	public MeshFilter meshToColour;
	public Color32[] possibleColours = new Color32[0];
	
	public void ColourMeshRandomly () {
		if(meshToColour != null) {
			Color32 targetColour = possibleColours[Random.Range(0, possibleColours.Length)];	
			// The new array takes its length from the mesh's current colors array.
			Color32[] randColour = new Color32[meshToColour.mesh.colors.Length];
			
			for (int i = 0; i < randColour.Length; i ++) {
				randColour[i] = targetColour;
			}
			
			meshToColour.mesh.colors32 = randColour;
		}
	}
}
