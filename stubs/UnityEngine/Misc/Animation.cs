// Stand-in for the Unity engine (UnityEngine): Animation, AnimationState and their enums (play state only, no pose, no events)
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum AnimationBlendMode { Blend = 0 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	// time runs in scaled game time (Time.time) while the state plays
	public class AnimationState
	{
		internal Animation owner;
		float timeAtRef, refTime, speedValue = 1f;
		bool playing;

		internal AnimationState(Animation owner, AnimationClip clip, string name)
		{
			this.owner = owner; this.clip = clip; this.name = name; weight = 1f; enabled = false;
		}
		internal AnimationState CopyFor(Animation newOwner)
		{
			AnimationState s = (AnimationState)MemberwiseClone();
			s.owner = newOwner;
			return s;
		}

		public AnimationClip clip { get; private set; }
		public string name { get; set; }
		public float weight { get; set; }
		public int layer { get; set; }
		public AnimationBlendMode blendMode { get; set; }
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip != null ? clip.length : 0f; } }
		public float speed { get { return speedValue; } set { Rebase(); speedValue = value; } }
		public float time
		{
			get { return playing ? timeAtRef + (Time.time - refTime) * speedValue : timeAtRef; }
			set { timeAtRef = value; refTime = Time.time; }
		}
		public bool enabled { get { return IsPlaying; } set { if (value) Start(); else Halt(); } }
		public void AddMixingTransform(Transform mix) { AddMixingTransform(mix, true); }
		/// <summary>
		/// The mixing transform is ignored in this stub, so the state is not limited to any part of
		/// the hierarchy, while Unity restricts the state's animation to that transform and, when
		/// recursive, its children.
		/// </summary>
		public void AddMixingTransform(Transform mix, bool recursive) { }

		WrapMode Mode { get { return wrapMode != WrapMode.Default ? wrapMode : (owner != null ? owner.wrapMode : WrapMode.Default); } }
		void Rebase() { timeAtRef = time; refTime = Time.time; }
		internal void Start() { if (!IsPlaying) { timeAtRef = speedValue < 0f ? length : 0f; refTime = Time.time; } playing = true; }
		internal void Halt() { if (playing) Rebase(); playing = false; }
		// a Once/Default state stops when its clip's length has played
		internal bool IsPlaying
		{
			get
			{
				if (!playing) return false;
				WrapMode m = Mode;
				if (m == WrapMode.Loop || m == WrapMode.PingPong || m == WrapMode.ClampForever) return true;
				float t = time;
				if (t >= length || t < 0f) { playing = false; timeAtRef = 0f; return false; }
				return true;
			}
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> states = new List<AnimationState>();

		public Animation() { playAutomatically = true; }

		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; }
		public WrapMode wrapMode { get; set; }

		// after Instantiate the copy gets its own states
		List<AnimationState> States
		{
			get
			{
				if (states.Count > 0 && states[0].owner != this)
				{
					List<AnimationState> copy = new List<AnimationState>();
					foreach (AnimationState s in states) copy.Add(s.CopyFor(this));
					states = copy;
				}
				return states;
			}
		}
		AnimationState Find(string name)
		{
			if (name == null) return null;
			foreach (AnimationState s in States) if (s.name == name) return s;
			return null;
		}

		// also how a scene builder gives an Animation its named clips
		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) return;
			RemoveClip(newName);
			States.Add(new AnimationState(this, clip, newName));
			if (this.clip == null) this.clip = clip;
		}
		public void RemoveClip(string clipName) { States.RemoveAll(s => s.name == clipName); }
		public AnimationClip GetClip(string name) { AnimationState s = Find(name); return s != null ? s.clip : null; }
		public AnimationState this[string name] { get { return Find(name); } }
		public IEnumerator GetEnumerator() { return new List<AnimationState>(States).GetEnumerator(); }

		public bool isPlaying { get { foreach (AnimationState s in States) if (s.IsPlaying) return true; return false; } }
		public bool IsPlaying(string name) { AnimationState s = Find(name); return s != null && s.IsPlaying; }

		public bool Play() { return clip != null && Play(StateOf(clip).name); }
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState target = Find(animation);
			if (target == null) { Debug.Log("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
			foreach (AnimationState s in States)
				if (s != target && (mode == PlayMode.StopAll || s.layer == target.layer)) s.Halt();
			target.weight = 1f;
			target.Start();
			return true;
		}
		/// <summary>
		/// Unity fades the state in over 0.3 seconds by default, but here it starts at once,
		/// exactly as Play does.
		/// </summary>
		public void CrossFade(string animation) { Play(animation); }
		// blending plays the state beside the others
		public void Blend(string animation, float targetWeight, float fadeLength)
		{
			AnimationState s = Find(animation);
			if (s == null) return;
			// The weight is set at once and fadeLength is ignored here, while Unity moves the
			// weight toward targetWeight over fadeLength seconds.
			s.weight = targetWeight;
			s.Start();
		}
		public void Stop() { foreach (AnimationState s in States) { s.Halt(); s.time = 0f; } }
		public void Stop(string name) { AnimationState s = Find(name); if (s != null) { s.Halt(); s.time = 0f; } }
		public void Rewind() { foreach (AnimationState s in States) s.time = 0f; }

		AnimationState StateOf(AnimationClip c)
		{
			foreach (AnimationState s in States) if (s.clip == c) return s;
			AnimationState n = new AnimationState(this, c, c.name);
			States.Add(n);
			return n;
		}
	}
}
