/*
 * Registers this object's mesh by name with the MeshMemManager cache. Activate can later point the
 * filter at the cached shared copy, Deactivate destroys the object's own mesh instance, and the
 * object removes itself from the cache when destroyed.
 */
using UnityEngine;

public class MeshManageObject : MonoBehaviour {

	public string meshName;
	public MeshFilter filter;

	public void Init(){
		filter = GetComponent<MeshFilter>();
		meshName = filter.mesh.name;
		MeshMemManager.instance.RegisterMesh(this);
	}
	
	void OnDestroy () {
		MeshMemManager.instance.ClearUnusedMeshes(this);
	}
	
	/// <summary>
	/// Needs Init first, since filter is only set there; otherwise it just logs.
	/// </summary>
	public void Activate(){
		if(filter != null){
			Debug.Log("Assigning mesh reference for name " + meshName + " to object " + gameObject.name);
			Mesh referenceMesh = MeshMemManager.instance.GetMeshReference(meshName);
			if(referenceMesh != null){
				filter.sharedMesh = referenceMesh;
			}else{
				Debug.Log("   cached mesh for name " + meshName + " not found");
			}
		}else{
			Debug.Log("MeshManageObject not yet initialized, object " + gameObject.name);
		}
	}
	
	public void Deactivate(){
		if(filter != null && filter.mesh != null){
			Debug.Log("MeshManageObject destroying mesh " + meshName + ", object " + gameObject.name);
			Destroy(filter.mesh);
		}
	}
}
