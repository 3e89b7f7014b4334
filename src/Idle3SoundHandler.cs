/*
 * Plays from two bear taunt sounds through idleAudioSource when the OnIdle3Animation event fires.
 */
using UnityEngine;

public class Idle3SoundHandler : MonoBehaviour 
{
	
	public AudioSource idleAudioSource;
    private string[] sound_bear_idle3 = new string[] { "Sounds/Game/SndGame_bear_taunt1", "Sounds/Game/SndGame_bear_taunt5" };

    public void OnIdle3Animation()
    {
        SoundManager.instance.PlaySoundFromResources(sound_bear_idle3, idleAudioSource, true, 1f, true, true);
    }

    private string Rnd(string[] arry)
    {
        // The upper bound is excluded, so every array index can be returned.
        return arry[Random.Range(0, arry.Length)];
    }
}
