// Stand-in for iTween (tweening library): MoveBy, RotateBy, RotateTo and Hash, driven by a small hidden component on the target (scaled time)
using System.Collections;
using UnityEngine;

public class iTween
{
	public enum EaseType { linear, easeInOutCubic, easeOutExpo }

	/// <summary>Key/value pairs to a Hashtable.</summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	/// <summary>Moves target by amount along its own axes over time seconds.</summary>
	public static void MoveBy(GameObject target, Vector3 amount, float time) { iTweenMotion.Begin(target, iTweenMotion.Kind.MoveBy, amount, time); }

	/// <summary>Rotates target about its own axes by amount (in whole turns, 1 = 360 degrees) over time seconds.</summary>
	public static void RotateBy(GameObject target, Vector3 amount, float time) { iTweenMotion.Begin(target, iTweenMotion.Kind.RotateBy, amount * 360f, time); }

	/// <summary>Rotates target to the world euler angles, each axis the short way round, over time seconds.</summary>
	public static void RotateTo(GameObject target, Vector3 rotation, float time) { iTweenMotion.Begin(target, iTweenMotion.Kind.RotateTo, rotation, time); }

	internal static float Ease(EaseType type, float t)
	{
		switch (type)
		{
			case EaseType.linear: return t;
			case EaseType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 3f) / 2f;
			default: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
		}
	}
}

/// <summary>The hidden runner iTween adds to a target; removes itself when done. A new motion of the same sort (move / rotate) replaces a running one.</summary>
public class iTweenMotion : MonoBehaviour
{
	internal enum Kind { MoveBy, RotateBy, RotateTo }

	Kind kind;
	Vector3 amount;
	Vector3 startEuler;
	float time;
	float elapsed;
	float done;
	iTween.EaseType ease = iTween.EaseType.easeOutExpo;

	internal static void Begin(GameObject target, Kind kind, Vector3 amount, float time)
	{
		bool isMove = kind == Kind.MoveBy;
		foreach (iTweenMotion m in target.GetComponents<iTweenMotion>())
		{
			if (m.enabled && (m.kind == Kind.MoveBy) == isMove) { m.enabled = false; Destroy(m); }
		}
		iTweenMotion motion = target.AddComponent<iTweenMotion>();
		motion.kind = kind;
		motion.amount = amount;
		motion.time = time;
		motion.startEuler = target.transform.eulerAngles;
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		float t = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
		float p = iTween.Ease(ease, t);
		switch (kind)
		{
			case Kind.MoveBy: transform.Translate(amount * (p - done), Space.Self); break;
			case Kind.RotateBy: transform.Rotate(amount * (p - done), Space.Self); break;
			case Kind.RotateTo:
				transform.eulerAngles = new Vector3(Mathf.LerpAngle(startEuler.x, amount.x, p), Mathf.LerpAngle(startEuler.y, amount.y, p), Mathf.LerpAngle(startEuler.z, amount.z, p));
				break;
		}
		done = p;
		if (t >= 1f) { enabled = false; Destroy(this); }
	}
}
