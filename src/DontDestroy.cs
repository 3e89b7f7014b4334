/*
 * Keeps one object per name alive across scene loads. Awake destroys a newcomer whose name is
 * already taken; otherwise it renames the object and marks it to survive loading. AddIfNeeded
 * instantiates a Resources prefab only when no object with that name exists.
 */
using UnityEngine;

public class DontDestroy : MonoBehaviour
{
    public bool allowDuplicates;
	public string uniqueName = "CommonKeeper";
	
    void Awake()
    {
        GameObject sameObject = GameObject.Find(this.uniqueName);
        // Make sure there's only one of these objects, if there's one with the same name already, quit
        if (sameObject != null && sameObject != gameObject)
        {
            GameObject.Destroy(gameObject);
            return;
        }
        else
        {
            gameObject.name = this.uniqueName;
        }

        DontDestroyOnLoad(this);
    }
	
	public static GameObject AddIfNeeded (string prefabPath, string uniqName)
	{
		GameObject exists = GameObject.Find(uniqName);
		
		// Returns null when nothing by that name exists and the path is null or empty.
		if(exists == null && prefabPath != null && prefabPath.Length > 0)
		{
			GameObject prefab = Resources.Load(prefabPath) as GameObject;
			prefab = GameObject.Instantiate(prefab) as GameObject;
			prefab.GetComponent<DontDestroy>().uniqueName = uniqName;
			return prefab;
		}
		return exists;
	}

}
