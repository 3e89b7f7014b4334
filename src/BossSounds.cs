/*
 * Handles boss footstep animation events: each step plays a footstep sound and fires a dust puff
 * at the matching foot.
 */
using UnityEngine;
 
public class BossSounds : MonoBehaviour {
	
 	#region External Parameter Variables
	public AudioSource idleAudioSource;
	public ParticleHelper dustPoofParticlesLeft;
	public ParticleHelper dustPoofParticlesLeft2;
	Vector3 localPosRightFoot = new Vector3(1.2f, -2f, 1.72f);
	public ParticleHelper dustPoofParticlesRight;
	public ParticleHelper dustPoofParticlesRight2;
	Vector3 localPosLeftFoot = new Vector3(-1.2f, -2f, 1.72f);
	public ParticleSystem particlePrefab;
	public Transform bossBearObject;
	private bool r2;
	private bool l2;
	#endregion
	
	#region Public Data Types
	string[] sound_footstep = new string[] {
		"Sounds/Game/SndGame_bear_boss_footstep1"
	};
	#endregion
	
	#region Public Methods
    /// <summary>
    /// Zero means the left foot and any other value the right. Each foot alternates between two
    /// particle helpers: the first left step uses dustPoofParticlesLeft and the next uses
    /// dustPoofParticlesLeft2, so a new puff can start while the last one is still playing.
    /// </summary>
    public void OnFootstep (int zeroMeansLeft) {
		SoundManager.instance.PlaySoundFromResources(sound_footstep, idleAudioSource, true, 1f, true);
		
		if (zeroMeansLeft == 0) {
			if (l2) {
				l2 = false;
				dustPoofParticlesLeft2.Reset();
				dustPoofParticlesLeft2.ActivateAndPlay(null, 10);
			} else {
				l2 = true;
				dustPoofParticlesLeft.Reset();
				dustPoofParticlesLeft.ActivateAndPlay(null, 10);
			}
		} else {
			if (r2) {
				r2 = false;
				dustPoofParticlesRight2.Reset();
				dustPoofParticlesRight2.ActivateAndPlay(null, 10);
			} else {
				r2 = true;
				dustPoofParticlesRight.Reset();
				dustPoofParticlesRight.ActivateAndPlay(null, 10);
			}
		}
    }
	#endregion
}
