/*
 * Handles attack animation events for an enemy by playing an attack sound and triggering its
 * attack. It can also show truck damage particles on the side the enemy stands.
 */
using UnityEngine;

public class AttackSoundHandler : MonoBehaviour {
	private string[] sound_bear_attack = new string[] {"Sounds/Game/SndGame_truck_hit1","Sounds/Game/SndGame_truck_hit1","Sounds/Game/SndGame_truck_hit1"};
	public AudioSource idleAudioSource;
	
	public EnemyCharacter myEnemyCharacter;
	
	public void OnAttackAnimation() {
		// While bear movement is paused, neither the sound nor the attack happens.
		if (EnemyManager.instance.pauseBearMovement) return;
		if (!myEnemyCharacter.enemyObject.isDying && !myEnemyCharacter.enemyObject.thorZapped) {
			SoundManager.instance.PlaySoundFromResources(sound_bear_attack, idleAudioSource, true, 1f, true, true);
			myEnemyCharacter.enemyObject.AttackFromAnimEvent();
		}
	}
	
	private void AttackTruckParticle() {
		if (!myEnemyCharacter.enemyObject.isDying && !myEnemyCharacter.enemyObject.thorZapped) {
			// A negative local x selects one side of the truck for the particles.
			Truck.instance.PlayDamageParticles(myEnemyCharacter.transform.localPosition.x < 0);
		}
	}
	
	string Rnd (string[] arry)
	{
		return arry[Random.Range(0, arry.Length)];
	}
	
	
}
