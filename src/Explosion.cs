using UnityEngine;

/// <summary>
/// One explosion effect: its particle children and sounds. ExplosionManager keeps these in pools by
/// key (the weapon type name, e.g. "TNT") and returns each one after duration seconds.
/// </summary>
public class Explosion : MonoBehaviour {

	public string key = "TNT";
	public float duration = 2f;
	public string[] explosionSounds;
	/// <summary>
	/// Must sit on child objects: a ParticleHelper deactivates its own GameObject when done.
	/// </summary>
	public ParticleHelper[] particles;

	void Awake () {
		if (particles == null || particles.Length == 0) {
			particles = GetComponentsInChildren<ParticleHelper>();
		}
	}

	public void Play (float soundDelay) {
		foreach (ParticleHelper p in particles) {
			if (p) p.ActivateAndPlay(null, 20);
		}
		if (explosionSounds != null && explosionSounds.Length > 0) {
			SoundManager.instance.PlaySoundFromResourcesDelayed(explosionSounds, audio, soundDelay, true);
		}
	}

	public void Stop () {
		foreach (ParticleHelper p in particles) {
			if (p) p.Deactivate();
		}
	}
}
