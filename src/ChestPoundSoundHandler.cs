/*
 * Plays one of the grunt sounds through the idle audio source when the chest-pound animation event
 * calls OnChestPoundAnimation.
 */
using UnityEngine;


public class ChestPoundSoundHandler : MonoBehaviour {
	
	private string[] sound_bear_chest_pound = new string[] {
        "Sounds/Game/SndGame_bear_grunt1","Sounds/Game/SndGame_bear_grunt2","Sounds/Game/SndGame_bear_grunt3"};
	public AudioSource idleAudioSource;
	
	public void OnChestPoundAnimation() {
		SoundManager.instance.PlaySoundFromResources(sound_bear_chest_pound, idleAudioSource, true, 1f, true, true);
	}
	
	string Rnd (string[] arry)
	{
		return arry[Random.Range(0, arry.Length)];
	}
}
