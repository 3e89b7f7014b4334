// Stand-in for the Unity engine (UnityEngine): ParticleSystem, ParticleEmitter (no particles; play state only)
namespace UnityEngine
{
	// playing from Play until duration (scaled time) has passed, unless it loops
	public class ParticleSystem : Component
	{
		float startTime;
		bool playing;

		public ParticleSystem() { duration = 5f; loop = true; startSize = 1f; startLifetime = 5f; startSpeed = 5f; emissionRate = 10f; playOnAwake = true; enableEmission = true; startColor = Color.white; playbackSpeed = 1f; }

		public float duration { get; set; }
		public bool loop { get; set; }
		public float startSize { get; set; }
		public float startLifetime { get; set; }
		public float startSpeed { get; set; }
		public Color startColor { get; set; }
		public float emissionRate { get; set; }
		public bool enableEmission { get; set; }
		public bool playOnAwake { get; set; }
		public float playbackSpeed { get; set; }
		/// <summary>
		/// This stays 0 in this stub because nothing is ever emitted, while Unity counts the live
		/// particles.
		/// </summary>
		public int particleCount { get; private set; }
		/// <summary>
		/// This keeps growing past duration in this stub, while Unity's playback position wraps for
		/// a looping system.
		/// </summary>
		public float time { get { return playing ? (Time.time - startTime) * playbackSpeed : 0f; } }
		public bool isPlaying
		{
			get
			{
				if (!playing) return false;
				if (!loop && time >= duration) { playing = false; return false; }
				return true;
			}
		}

		ParticleSystem[] Children(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }; }
		public void Play() { Play(true); }
		public void Play(bool withChildren) { foreach (ParticleSystem p in Children(withChildren)) { p.playing = true; p.startTime = Time.time; } }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { foreach (ParticleSystem p in Children(withChildren)) p.playing = false; }
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren) { foreach (ParticleSystem p in Children(withChildren)) p.particleCount = 0; }
	}

	public class ParticleEmitter : Component
	{
		public ParticleEmitter() { enabled = true; emit = true; minSize = maxSize = 1f; minEnergy = maxEnergy = 1f; }
		public bool enabled { get; set; }
		public bool emit { get; set; }
		public float minSize { get; set; }
		public float maxSize { get; set; }
		public float minEnergy { get; set; }
		public float maxEnergy { get; set; }
		public int particleCount { get; private set; }
		public void Emit(int count) { particleCount += count; }
		public void ClearParticles() { particleCount = 0; }
	}
}
