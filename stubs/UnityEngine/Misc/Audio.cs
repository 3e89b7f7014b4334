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
		public bool playOnAwake { get; set; }

		float Elapsed { get { return (paused ? pausedAt : Time.realtimeSinceStartup - startReal) * Mathf.Abs(pitch); } }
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
		public void Pause() { if (playing && !paused) { pausedAt = Time.realtimeSinceStartup - startReal; paused = true; } }
		public void Stop() { playing = false; paused = false; }
		// one-shots overlap the source's own clip and do not change isPlaying
		public void PlayOneShot(AudioClip clip) { }
	}
}
