// Stand-in for the Unity engine (UnityEngine): AudioSource (no sound; play state only)
namespace UnityEngine
{
	// a clip plays for its length (in real time, divided by pitch) unless it loops
	public class AudioSource : Behaviour
	{
		float startReal, pausedAt;
		bool playing, paused;

		public AudioSource() { volume = 1f; pitch = 1f; playOnAwake = true; }

		public AudioClip clip { get; set; }
		public float volume { get; set; }
		public float pitch { get; set; }
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; }
		public bool ignoreListenerVolume { get; set; }
		public bool ignoreListenerPause { get; set; }
		public int priority { get; set; }
		public float minDistance { get; set; }
		public float maxDistance { get; set; }

		float Elapsed { get { return (paused ? pausedAt : Time.realtimeSinceStartup - startReal) * Mathf.Abs(pitch); } }
		public float time
		{
			get { if (!playing && !paused) return 0f; float len = clip != null ? clip.length : 0f; float e = Elapsed; return loop && len > 0f ? Mathf.Repeat(e, len) : Mathf.Min(e, len); }
			set { float p = Mathf.Abs(pitch) > 0f ? Mathf.Abs(pitch) : 1f; if (paused) pausedAt = value / p; else startReal = Time.realtimeSinceStartup - value / p; }
		}
		public bool isPlaying
		{
			get
			{
				if (!playing || paused || clip == null) return false;
				if (loop) return true;
				if (Elapsed >= clip.length) { playing = false; return false; }
				return true;
			}
		}

		public void Play() { if (clip == null) return; playing = true; paused = false; startReal = Time.realtimeSinceStartup; }
		public void Play(ulong delay) { Play(); }
		public void PlayDelayed(float delay) { Play(); startReal += delay; }
		public void Pause() { if (playing && !paused) { pausedAt = Time.realtimeSinceStartup - startReal; paused = true; } }
		public void UnPause() { if (paused) { startReal = Time.realtimeSinceStartup - pausedAt; paused = false; } }
		public void Stop() { playing = false; paused = false; }
		// one-shots overlap the source's own clip and do not change isPlaying
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}
}
