/*
 * Plays this object's AudioSource while the controller's gameVisible is set and stops it
 * otherwise. Update follows gameVisible changes, and the mute and unmute events stop or restart
 * the sound, with playingSound recording which state was last applied.
 */
using UnityEngine;

public class PlaySoundDuringGame : MonoBehaviour
{
    private KittensGameController controller;
    private bool playingSound = false;
	public string soundPath = "Sounds/Game/fireBlaze_loop";
	
    void Start()
    {
        controller = ObjectBroker.Get<KittensGameController>();
        SoundManager.OnSoundMute += OnMute;
		SoundManager.OnSoundUnMute += OnUnMute;
    }
    
    void OnDestroy()
    {
		SoundManager.OnSoundMute -= OnMute;
		SoundManager.OnSoundUnMute -= OnUnMute;
    }

	void OnMute()
	{
		playingSound = false;
		audio.Stop();
	}

	void OnUnMute()
	{
		if(controller.gameVisible) {
			playingSound = true;
			audio.Play();
		}
	}
	
    void Update()
    {
        // Starting also requires sound to be enabled, while stopping only needs an existing
        // SoundManager.
        if (controller.gameVisible && !playingSound && SoundManager.instance != null && SoundManager.instance.SoundEnabled()) {
            audio.Play();
            playingSound = true;
        } else if (!controller.gameVisible && playingSound && SoundManager.instance != null) {
			audio.Stop();
			playingSound = false;
		}
    }

}
