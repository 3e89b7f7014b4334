/*
 * Kills an enemy lingering inside this trigger, tumbling its character and crashing its vehicle.
 * Entering resets a frame counter that each stay call advances.
 */
using UnityEngine;

public class CoinGoblinBouncer : MonoBehaviour {

	private int numFramesInsideRhino;

	void OnTriggerEnter(Collider col) 
	{
		if (col.tag.Contains("Enemy")) {
			numFramesInsideRhino = 0;
		}
	}
	
	void OnTriggerStay(Collider col) {
		if (col.CompareTag("Enemy") || col.CompareTag("EnemyVehicle")) {
			var enemy = col.gameObject.GetComponent<EnemyCollider>();
			if (enemy != null) {
				var enemyObj = enemy.enemyObject;
				CheckCollisions(enemyObj);
			}
		}
	}
	
	private void CheckCollisions(Enemy enemyObject){
		enemyObject.CheckForCollisions(transform);
		// Post-increment: the counter is 0 after entry, so the kill fires on the seventh stay
		// call. It is skipped while the enemy is dying, jumping or has reached the truck.
		if(numFramesInsideRhino++ > 5 && !enemyObject.isDying && !enemyObject.reachedTruck && !enemyObject.isJumping) {
			enemyObject.myEnemyCharacter.ApplyTumble(new Vector3(450.0f, 5.0f, Random.Range(-1, 2) * 100.0f));
			enemyObject.myEnemyVehicle.CrashVehicle();
			enemyObject.Kill(GrenadeManager.GrenadeType.None, true, string.Empty);
		}
	}
	
}
