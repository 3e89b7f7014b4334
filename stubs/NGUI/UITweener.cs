// Stand-in for the NGUI UI toolkit: real-time helper and tweens (UITweener, TweenPosition, TweenScale, TweenRotation, TweenAlpha, TweenColor)
using UnityEngine;

/// <summary>
/// Advances a tween factor from 0 to 1 on each Update, after a delay, by delta over duration, using
/// real time when ignoreTimeScale is set. Once clamps and finishes at the end of its direction,
/// Loop wraps, and PingPong reflects and flips direction; either of the last two ends after
/// iterationsOfLoop passes when that is above zero. Sample eases the factor and passes it to the
/// subclass's OnUpdate, which sets position, scale, rotation, alpha or colour. Finish disables the
/// component and notifies onFinished and eventReceiver.
/// </summary>
public class IgnoreTimeScale : MonoBehaviour
{
	float mRealTime;
	float mRealDelta;
	bool mTimeStarted;

	protected virtual void OnEnable()
	{
		mTimeStarted = true;
		mRealDelta = 0f;
		mRealTime = Time.realtimeSinceStartup;
	}

	/// <summary>Real seconds since the previous call (0 on the first call after enabling).</summary>
	protected float UpdateRealTimeDelta()
	{
		float rt = Time.realtimeSinceStartup;
		mRealDelta = mTimeStarted ? Mathf.Max(0f, rt - mRealTime) : 0f;
		mTimeStarted = true;
		mRealTime = rt;
		return mRealDelta;
	}
}

public abstract class UITweener : IgnoreTimeScale
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
	public enum Style { Once, Loop, PingPong }
	public delegate void OnFinished(UITweener tween);

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float duration = 1f;
	public float delay;
	public bool ignoreTimeScale = true;
	public GameObject eventReceiver;
	public string callWhenFinished;
	public OnFinished onFinished;
	/// <summary>Project addition: a Loop/PingPong tween finishes after this many passes when above 0.</summary>
	public float iterationsOfLoop;

	float mFactor;
	int mSign = 1;
	bool mStarted;
	float mDelayLeft;
	int mIterations;

	public float amountPerDelta { get { return (duration > 0f ? 1f / duration : 1000f) * mSign; } }
	public float tweenFactor { get { return mFactor; } set { mFactor = Mathf.Clamp01(value); } }

	void Update()
	{
		Advance(ignoreTimeScale ? UpdateRealTimeDelta() : Time.deltaTime);
	}

	void Advance(float delta)
	{
		if (!mStarted) { mStarted = true; mDelayLeft = delay; }
		if (mDelayLeft > 0f)
		{
			mDelayLeft -= delta;
			if (mDelayLeft > 0f) return;
			delta = -mDelayLeft;
			mDelayLeft = 0f;
		}
		mFactor += amountPerDelta * delta;
		bool done = false;
		bool limited = iterationsOfLoop > 0f;
		if (style == Style.Loop)
		{
			if (mFactor > 1f || mFactor < 0f)
			{
				if (limited && ++mIterations >= iterationsOfLoop) { mFactor = mSign > 0 ? 1f : 0f; done = true; }
				else mFactor -= Mathf.Floor(mFactor);
			}
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f || mFactor < 0f)
			{
				float edge = mFactor > 1f ? 1f : 0f;
				if (limited && ++mIterations >= iterationsOfLoop) { mFactor = edge; done = true; }
				else
				{
					float over = Mathf.Abs(mFactor - edge);
					over -= Mathf.Floor(over);
					mFactor = edge > 0f ? 1f - over : over;
					mSign = -mSign;
				}
			}
		}
		else if ((mSign > 0 && mFactor >= 1f) || (mSign < 0 && mFactor <= 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			done = true;
		}
		Sample(mFactor, done);
		if (done) Finish();
	}

	void Finish()
	{
		mIterations = 0;
		enabled = false;
		if (onFinished != null) onFinished(this);
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
	}

	public void Sample(float factor, bool isFinished)
	{
		float v = Mathf.Clamp01(factor);
		switch (method)
		{
			case Method.EaseIn: v = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - v)); break;
			case Method.EaseOut: v = Mathf.Sin(0.5f * Mathf.PI * v); break;
			case Method.EaseInOut: v = v - Mathf.Sin(2f * Mathf.PI * v) / (2f * Mathf.PI); break;
			case Method.BounceIn: v = 1f - Bounce(1f - v); break;
			case Method.BounceOut: v = Bounce(v); break;
		}
		OnUpdate(v, isFinished);
	}

	static float Bounce(float t)
	{
		if (t < 1f / 2.75f) return 7.5625f * t * t;
		if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>Enables the tween and runs it from its current factor in the given direction.</summary>
	public void Play(bool forward)
	{
		mSign = forward ? 1 : -1;
		enabled = true;
		if (!mStarted) { mStarted = true; mDelayLeft = delay; }
		if (mDelayLeft <= 0f) Sample(mFactor, false);
	}

	/// <summary>Project addition: same as Play(true).</summary>
	public void Play() { Play(true); }

	/// <summary>Back to the start of the current direction (delay restarts), sampled there.</summary>
	public void Reset()
	{
		mStarted = false;
		mFactor = mSign < 0 ? 1f : 0f;
		Sample(mFactor, false);
	}

	/// <summary>Project addition: direction set to forward, then Reset (factor 0).</summary>
	public void ResetAsForward()
	{
		mSign = 1;
		Reset();
	}

	/// <summary>Project addition: restarts the pass count used by iterationsOfLoop.</summary>
	public void ResetIteration() { mIterations = 0; }

	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.mStarted = false;
		comp.mFactor = 0f;
		comp.mSign = 1;
		comp.mIterations = 0;
		comp.duration = duration;
		comp.style = Style.Once;
		comp.eventReceiver = null;
		comp.callWhenFinished = null;
		comp.onFinished = null;
		comp.enabled = true;
		return comp;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished) { transform.localPosition = from * (1f - factor) + to * factor; }
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor, bool isFinished) { transform.localScale = from * (1f - factor) + to * factor; }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = go.transform.localScale;
		comp.to = scale;
		if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
		return comp;
	}
}

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished) { transform.localRotation = Quaternion.Slerp(Quaternion.Euler(from), Quaternion.Euler(to), factor); }
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;
	UIWidget mWidget;
	UIPanel mPanel;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		float a = Mathf.Lerp(from, to, factor);
		if (mWidget == null && mPanel == null)
		{
			mWidget = GetComponent<UIWidget>();
			if (mWidget == null) mPanel = GetComponent<UIPanel>();
		}
		if (mWidget != null) mWidget.alpha = a;
		else if (mPanel != null) mPanel.alpha = a;
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;
	UIWidget mWidget;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (mWidget == null) mWidget = GetComponent<UIWidget>();
		if (mWidget != null) mWidget.color = Color.Lerp(from, to, factor);
	}
}
