/*
 * Reuses a fixed set of decal objects. SetDecal takes the first free holder from GetDecal and
 * moves it to the given x and z at the fixed height defaultY. The holder is marked used until a
 * coroutine frees it after resetTime seconds.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Object pool for decals (blood splatter and bullet holes).
/// </summary>
public class DecalPool : MonoBehaviour
{
	[System.Serializable]
	public class DecalHolder {
		public GameObject holder;
		public bool isUsed = false;
		
		public IEnumerator DoReset(float time){
			yield return new WaitForSeconds(time);
			isUsed = false;
		}
	}
	
	public static DecalPool instance;
	
	public float defaultY;
	
	public DecalHolder[] decals;
	
	public bool onlyOnHighEndDevices = false;
	
	void Awake(){
		instance = this;
	}
	
	public void SetDecal(Vector3 position, float resetTime){
		
		//do not add decals if on shitty device :(
		if(onlyOnHighEndDevices && UtilScript.isShittyDevice()){
			return;
		}
		
		// -1 means every holder is in use, so the decal is skipped rather than recycled.
		int curDecal = GetDecal();
		
		
		if(curDecal != -1){
			
			position.y = defaultY;
		    decals[curDecal].isUsed = true;
			decals[curDecal].holder.transform.position = position;
			StartCoroutine(decals[curDecal].DoReset(resetTime));
		}
	}
	
	private int GetDecal(){
		for(int i = 0; i < decals.Length; i++){
			if(!decals[i].isUsed){
				return i;
			}
		}
		
		return -1;
	}
}
