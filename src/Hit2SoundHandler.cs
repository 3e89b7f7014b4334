/*
 * Animation-event handler that plays from its bear hit sound list through idleAudioSource when
 * OnHit2Animation fires.
 */
using UnityEngine;

public class Hit2SoundHandler : MonoBehaviour 
{
	
	public AudioSource idleAudioSource;
    private string[] sound_hit2 = new string[] { "Sounds/Game/SndGame_bear_hit1", "Sounds/Game/SndGame_bear_hit2", "Sounds/Game/SndGame_bear_hit2" };

    public void OnHit2Animation()
    {
        SoundManager.instance.PlaySoundFromResources(sound_hit2, idleAudioSource, true, 1f, true, true);
    }

    private string Rnd(string[] arry)
    {
        // The int overload of Range excludes the length, so the index stays in bounds.
        return arry[Random.Range(0, arry.Length)];
    }
}
