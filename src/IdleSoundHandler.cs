/*
 * Plays from three bear taunt sounds through idleAudioSource when the OnIdleAnimation event fires.
 */
using UnityEngine;

public class IdleSoundHandler : MonoBehaviour 
{
	
	public AudioSource idleAudioSource;
    private string[] sound_bear_idle = new string[] { "Sounds/Game/SndGame_bear_taunt2", "Sounds/Game/SndGame_bear_taunt3", "Sounds/Game/SndGame_bear_taunt4" };
      
    public void OnIdleAnimation()
    {
        SoundManager.instance.PlaySoundFromResources(sound_bear_idle, idleAudioSource, true, 1f, true, true);
    }

    private string Rnd(string[] arry)
    {
        // Range with ints excludes the length, so the index stays in bounds.
        return arry[Random.Range(0, arry.Length)];
    }
}
