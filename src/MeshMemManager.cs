using UnityEngine; 
using System.Collections.Generic; 

public class MeshMemManager : MonoBehaviour { 
	
	public static MeshMemManager instance;
	
	/// <summary>
	/// Maps a mesh name to one cached copy. Only the first object registered under a name is
	/// tracked.
	/// </summary>
	Dictionary<string, Mesh> meshNameToMesh = new Dictionary<string, Mesh>();
	Dictionary<MeshManageObject, string> gameObjectToMeshName = new Dictionary<MeshManageObject, string>();
	
	void Awake () { 
		instance = this;
	}
	
	public void RegisterMesh(MeshManageObject meshObject){
		MeshFilter filter = meshObject.GetComponent<MeshFilter>();
		if(!meshNameToMesh.ContainsKey(filter.mesh.name)){
			// Caches a clone, so destroying an object's own mesh leaves the cached copy intact.
			meshNameToMesh.Add(filter.mesh.name, (Mesh)Instantiate(filter.mesh));
			gameObjectToMeshName.Add(meshObject, filter.mesh.name);
		}
	}
	
	public Mesh GetMeshReference(string meshName){
		if(meshNameToMesh.ContainsKey(meshName)){
			return meshNameToMesh[meshName];
		}
		foreach(string name in meshNameToMesh.Keys){
			Debug.Log("cached mesh name: " + name);
		}
		return null;
	}
	
	/// <summary>
	/// The cached copy for the name is dropped even if other objects share that name, so their
	/// later Activate calls will find nothing.
	/// </summary>
	public void ClearUnusedMeshes(MeshManageObject objectToRemove){
		if(gameObjectToMeshName.ContainsKey(objectToRemove)){
			gameObjectToMeshName.Remove(objectToRemove);
		}
		if(meshNameToMesh.ContainsKey(objectToRemove.meshName)){
			meshNameToMesh.Remove(objectToRemove.meshName);
		}
	}
}
