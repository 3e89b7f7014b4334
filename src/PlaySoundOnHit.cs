/*
 * Plays one of the impact sounds through SoundManager when a collider whose tag matches checkTag,
 * or whose name contains checkObjName ignoring case, hits this object.
 */
using UnityEngine;

public class PlaySoundOnHit : MonoBehaviour {
	
	public string checkTag = "";
	public string checkObjName = "";
	
	public string[] sound_impact;
	public AudioSource sourceToUse;
	
	void Awake(){
		if(sourceToUse == null){
			sourceToUse = GetComponent<AudioSource>();
		}
	}
	
	void OnCollisionEnter(Collision collision){
		// An empty check string turns that test off.
		if((!string.IsNullOrEmpty(checkTag) && collision.collider.CompareTag(checkTag))
				|| (!string.IsNullOrEmpty(checkObjName) && collision.collider.name.ToLower().Contains(checkObjName.ToLower()))){
			SoundManager.instance.PlaySoundFromResources(sound_impact, sourceToUse);
		}
	}
}
