using UnityEngine;

public class LowQualitySettingsCamera : MonoBehaviour {
	
	public Quaternion cachedRotation; // cache the rotation

    // sets rotation to cache at the start of the game
    public void Start () {
        cachedRotation = transform.rotation; 
    }

    // corrects the transform's rotation to the cached one; also applies
    // to children
	public void LateUpdate () {
        // Running in LateUpdate overrides any rotation applied during Update, including a
        // parent's. The world rotation stays as captured in Start.
        transform.rotation = cachedRotation; 
	}	
}
