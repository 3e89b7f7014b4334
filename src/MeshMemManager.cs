using UnityEngine; 
using System.Collections.Generic; 

public class MeshMemManager : MonoBehaviour { 
	
	public static MeshMemManager instance;
	
	/// <summary>
	/// Maps a mesh name to one cached copy. Every registered object is tracked with its mesh name.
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
		}
		gameObjectToMeshName[meshObject] = filter.mesh.name;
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
	/// The cached copy for the name is dropped only when no other registered object shares that name.
	/// </summary>
	public void ClearUnusedMeshes(MeshManageObject objectToRemove){
		if(gameObjectToMeshName.ContainsKey(objectToRemove)){
			gameObjectToMeshName.Remove(objectToRemove);
		}
		if(meshNameToMesh.ContainsKey(objectToRemove.meshName) && !gameObjectToMeshName.ContainsValue(objectToRemove.meshName)){
			meshNameToMesh.Remove(objectToRemove.meshName);
		}
	}
}
