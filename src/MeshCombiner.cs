/*
 * On Start, merges the meshes of this object and its children into one new mesh on this object's
 * own MeshFilter and hides each source renderer. Before merging, it moves the parent to the origin
 * while keeping the children fixed in world space.
 */
using UnityEngine;

[RequireComponent (typeof(MeshFilter))]
[RequireComponent (typeof(MeshRenderer))]
public class MeshCombiner : MonoBehaviour
{
	public MeshCombiner ()
	{
	}

	void Start ()
	{
		Combine();
	}
	
	public void Combine()
	{	
		// Restores the children's world position and rotation after zeroing the parent, so they stay
		// where they were in world space.
		Vector3[] positions = new Vector3[this.transform.childCount];
		Quaternion[] rotations = new Quaternion[this.transform.childCount];
		int c = 0;
		foreach(Transform transform in this.transform)
		{
			positions[c] = transform.position;
			rotations[c++] = transform.rotation;
		}
		
		// Zeroing the parent makes the combined mesh, built from each filter's local-to-world
		// matrix, line up with this object's local space.
		transform.position = Vector3.zero;
		transform.rotation = Quaternion.identity;
		
		c = 0;
		foreach(Transform transform in this.transform)
		{
			transform.position = positions[c];
			transform.rotation = rotations[c++];
		}
		
		MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
		CombineInstance[] combine = new CombineInstance[meshFilters.Length - 1];
		int z = 0;
		for (int i = 0; i < meshFilters.Length; i++) {
			// Filters without a mesh are skipped, and z counts only the slots that were filled.
			if (meshFilters[i].sharedMesh == null)
				continue;
		
		    combine[z].mesh = meshFilters[i].sharedMesh;
		    combine[z++].transform = meshFilters[i].transform.localToWorldMatrix;
			
		    meshFilters[i].renderer.enabled = false;
		}
		GetComponent<MeshFilter>().mesh = new Mesh();
		GetComponent<MeshFilter>().mesh.CombineMeshes(combine);
		
		renderer.material = meshFilters[1].renderer.sharedMaterial;
	}
}
