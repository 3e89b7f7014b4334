// Stand-in for GoKit (prime31 tween library): Go.to, Tween, TweenChain, TweenConfig and the Transform extension methods, all driven by one hidden runner (scaled time, linear ease)
using System.Collections.Generic;
using UnityEngine;

public static class Go
{
	static GoKitRunner runner;
	static readonly List<AbstractTween> running = new List<AbstractTween>();

	/// <summary>A tween of target's properties over duration seconds, already playing.</summary>
	public static Tween to(object target, float duration, TweenConfig config)
	{
		Tween tween = new Tween(target, duration, config);
		tween.play();
		return tween;
	}

	internal static void Run(AbstractTween tween)
	{
		if (runner == null)
		{
			running.Clear();
			GameObject go = new GameObject("GoKitRunner");
			Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<GoKitRunner>();
		}
		if (!running.Contains(tween)) running.Add(tween);
	}

	internal static void Stop(AbstractTween tween) { running.Remove(tween); }

	internal static void Tick(float dt)
	{
		foreach (AbstractTween tween in running.ToArray())
		{
			if (!tween.Step(dt)) running.Remove(tween);
		}
	}
}

/// <summary>The hidden object that advances every running GoKit tween once a frame.</summary>
public class GoKitRunner : MonoBehaviour
{
	void Update() { Go.Tick(Time.deltaTime); }
}

public abstract class AbstractTween
{
	protected float elapsed;
	protected bool reversed;
	protected bool isRunning;

	public abstract float duration { get; }
	public bool isComplete { get { return reversed ? elapsed <= 0f : elapsed >= duration; } }

	/// <summary>Runs (on) in the current direction; a finished tween starts over.</summary>
	public void play()
	{
		if (isComplete) elapsed = reversed ? duration : 0f;
		isRunning = true;
		Apply();
		Go.Run(this);
	}

	/// <summary>Runs backwards from where it is towards the start.</summary>
	public void playBackwards()
	{
		reversed = true;
		play();
	}

	public void pause()
	{
		isRunning = false;
		Go.Stop(this);
	}

	/// <summary>Advances by dt; false when the tween stops running.</summary>
	internal bool Step(float dt)
	{
		if (!isRunning || !Alive()) return false;
		elapsed = Mathf.Clamp(elapsed + (reversed ? -dt : dt), 0f, duration);
		Apply();
		if (isComplete) isRunning = false;
		return isRunning;
	}

	internal void SetElapsed(float t) { elapsed = Mathf.Clamp(t, 0f, duration); Apply(); }

	protected virtual bool Alive() { return true; }
	protected abstract void Apply();
}

/// <summary>Tweens the properties in config of target (a Transform) over duration seconds; starts on play().</summary>
public class Tween : AbstractTween
{
	readonly Transform target;
	readonly float mDuration;
	readonly TweenConfig config;
	bool started;

	public Tween(object target, float duration, TweenConfig config)
	{
		this.target = target as Transform;
		if (this.target == null && target is GameObject) this.target = ((GameObject)target).transform;
		mDuration = duration;
		this.config = config;
	}

	public override float duration { get { return mDuration; } }

	protected override bool Alive() { return target != null; }

	protected override void Apply()
	{
		if (target == null) return;
		if (!started)
		{
			started = true;
			foreach (TweenConfig.Prop p in config.props) p.Prepare(target);
		}
		float f = mDuration > 0f ? elapsed / mDuration : 1f;
		foreach (TweenConfig.Prop p in config.props) p.Apply(target, f);
	}
}

/// <summary>Tweens played one after another.</summary>
public class TweenChain : AbstractTween
{
	readonly List<AbstractTween> items = new List<AbstractTween>();
	float mDuration;

	public override float duration { get { return mDuration; } }

	public TweenChain append(AbstractTween tween)
	{
		items.Add(tween);
		mDuration += tween.duration;
		return this;
	}

	protected override void Apply()
	{
		float start = 0f;
		if (!reversed)
		{
			foreach (AbstractTween t in items)
			{
				if (elapsed >= start) t.SetElapsed(elapsed - start);
				start += t.duration;
			}
		}
		else
		{
			start = mDuration;
			for (int i = items.Count - 1; i >= 0; --i)
			{
				start -= items[i].duration;
				if (elapsed <= start + items[i].duration) items[i].SetElapsed(elapsed - start);
			}
		}
	}
}

/// <summary>The properties a Tween animates; each end value absolute or relative to the value when the tween starts.</summary>
public class TweenConfig
{
	internal enum Kind { LocalPosition, LocalEulerAngles, LocalRotation }

	internal class Prop
	{
		public Kind kind;
		public Vector3 value;
		public bool relative;
		Vector3 from;
		Vector3 to;
		Quaternion fromRot;
		Quaternion toRot;

		public void Prepare(Transform t)
		{
			from = kind == Kind.LocalPosition ? t.localPosition : t.localEulerAngles;
			to = relative ? from + value : value;
			fromRot = t.localRotation;
			toRot = Quaternion.Euler(to);
		}

		public void Apply(Transform t, float f)
		{
			switch (kind)
			{
				case Kind.LocalPosition: t.localPosition = Vector3.Lerp(from, to, f); break;
				case Kind.LocalEulerAngles: t.localEulerAngles = Vector3.Lerp(from, to, f); break;
				case Kind.LocalRotation: t.localRotation = Quaternion.Slerp(fromRot, toRot, f); break;
			}
		}
	}

	internal readonly List<Prop> props = new List<Prop>();

	TweenConfig Add(Kind kind, Vector3 value, bool isRelative)
	{
		props.Add(new Prop { kind = kind, value = value, relative = isRelative });
		return this;
	}

	public TweenConfig localPosition(Vector3 endValue, bool isRelative = false) { return Add(Kind.LocalPosition, endValue, isRelative); }
	public TweenConfig localEulerAngles(Vector3 endValue, bool isRelative = false) { return Add(Kind.LocalEulerAngles, endValue, isRelative); }
	/// <summary>Rotation to the euler angles endValue (relative: added to the start angles), by the shortest way.</summary>
	public TweenConfig localRotation(Vector3 endValue, bool isRelative = false) { return Add(Kind.LocalRotation, endValue, isRelative); }
}

public static class GoKitTweenExtensions
{
	public static Tween localEularAnglesTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
	{
		return Go.to(self, duration, new TweenConfig().localEulerAngles(endValue, isRelative));
	}

	public static Tween localPositionTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
	{
		return Go.to(self, duration, new TweenConfig().localPosition(endValue, isRelative));
	}
}
