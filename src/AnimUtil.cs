/*
 * Static helpers that drive a legacy Animation component by clip name. PlayAnimation sets the
 * clip's speed, starts it by crossfade or by a hard play, and returns the clip length so callers
 * can schedule what follows. The Anim1ThenAnim2 coroutines wait for that returned length plus an
 * extra delay before starting a second clip. The array overloads reduce the array to one name with
 * RandomUtil.Rnd. A missing object or clip logs a warning and returns 0, so a chained second clip
 * starts after only the extra delay.
 */
using System;
using System.Collections;
using UnityEngine;

public class AnimUtil
{
	public static float PlayAnimation(Animation anim, string[] animNames, bool crossfade = true)
	{
		return PlayAnimation(anim, RandomUtil.Rnd(animNames), crossfade, 1.0f);
	}

	public static IEnumerator Anim1ThenAnim2(Animation anim, string animToPlay1, string animToPlay2, float waitBeforeIdle)
	{
		// The wait is the first clip's length plus waitBeforeIdle: a 2.5 s clip with 0.5 extra
		// delays the second clip by 3 s.
		yield return new WaitForSeconds(PlayAnimation(anim, animToPlay1) + waitBeforeIdle);
		PlayAnimation(anim, animToPlay2);
	}

	public static IEnumerator Anim1ThenAnim2(Animation anim, string[] animToPlay1, string[] animToPlay2, float waitBeforeIdle = 0f)
	{
		yield return new WaitForSeconds(PlayAnimation(anim, animToPlay1) + waitBeforeIdle);
		PlayAnimation(anim, animToPlay2);
	}
	
	public static float PlayAnimation(Animation anim, string animName, bool crossfade = true, float overrideSpeed = 1.0f)
	{
		if (anim == null)
		{
			Debug.LogWarning("Animation object is null, can't play animation " + animName);
			return 0;
		}
		if (anim != null && anim.GetClip(animName) != null)
		{	
			// Dividing by 1.0 leaves overrideSpeed as given, so 2.0 plays twice as fast; the
			// length returned below is the clip's unscaled length.
			anim[animName].speed = overrideSpeed / 1.0f;

			if(crossfade)
			{
				anim.CrossFade(animName);
			}
			else
			{
				anim.Play(animName);
			}
			return anim.GetClip(animName).length;
		}
		else if (anim != null &&  anim.GetClip(animName) == null)
		{
			Debug.LogWarning("Could not find clip " + animName + " in animations on object " + anim.name);
		}
		return 0;
	}
	
	public static void PlayAnimationAtRandomFrame(Animation anim, string animName)
	{
		if (anim == null)
		{
			Debug.LogError("Animation object is null, can't play animation");
			return;
		}
		if (anim != null && anim.GetClip(animName) != null)
		{	
			anim[animName].speed = 1.0f;
			anim.Play(animName);
			// Time is set after Play, so the clip starts from a random point between 0 and its
			// length.
			anim[animName].time = UnityEngine.Random.Range(0f, anim[animName].length);
		}
		else if (anim != null &&  anim.GetClip(animName) == null)
		{
			Debug.LogWarning("Could not find clip " + animName + " in animations on object " + anim.name);
		}
	}
	
	public static float QueryAnimLength(Animation anim, string animName)
	{
		// Returns 0 without logging for a null object or a missing clip, unlike PlayAnimation.
		if (anim != null && anim.GetClip(animName) != null)
		{
			return anim.GetClip(animName).length;
		}
		return 0;
	}

	public static void StopAnimations(Animation anim)
	{
		if (anim != null && anim.isPlaying)
		{
			anim.Stop();
		}
	}
}
