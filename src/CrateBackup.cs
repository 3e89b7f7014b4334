/*
 * Starts disabled; once enabled, a grenade striking it passes a direct hit to the linked enemy
 * vehicle's crate.
 */
using UnityEngine;

public class CrateBackup : MonoBehaviour {

	public Enemy enemyObj;
	// Use this for initialization
	void Awake () {
		gameObject.active = false;
	}
	
	void OnCollisionEnter(Collision collision){
		if (collision.collider.CompareTag ("Grenade"))
			enemyObj.myEnemyVehicle.enemyCrate.HandleDirectHit ();
	}
}
