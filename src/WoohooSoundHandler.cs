/*
 * Plays one of two bear woohoo sounds through the idle audio source when OnWoohooAnimation is
 * called.
 */
using UnityEngine;

public class WoohooSoundHandler : MonoBehaviour {

	public AudioSource idleAudioSource;
	
	string[] sound_bear_woohoo = new string[] {
		"Sounds/Game/SndGame_bear_woohoo1",
		"Sounds/Game/SndGame_bear_woohoo2"
	};	


	// Use this for initialization
	void Start () {
	
	}
	
	public void OnWoohooAnimation()
	{
		SoundManager.instance.PlaySoundFromResources(sound_bear_woohoo, idleAudioSource, true, 1f, true, true);
	}

	string Rnd (string[] arry)
	{
		// Uniform pick; the int overload of Random.Range excludes its upper bound.
		return arry[Random.Range(0, arry.Length)];
	}

}
