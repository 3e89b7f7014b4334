/*
 * Keeps a static list of started icons so StopAllThrobs can reset every one of them. Throb records
 * the current scale as the rest scale and computes an enlarged target scale. It also derives an
 * oscillation count from speed and duration, then calls DoThrob once. DoThrob chooses the target
 * or the rest scale by the parity of the counter and then advances the counter. StopThrob restores
 * the rest scale and replaces the tag set in Start with myTag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ThrobbingIcon : MonoBehaviour {
	int oscillations = 0;
	int currOscillation = 0;
	float oscilDuration = 0;
	public bool isThrobbing = false;
	public string myTag;
	
	public Vector3 startScale = new Vector3(1f, 1f, 1f);
	private Vector3 targetScale = new Vector3(1f, 1f, 1f);
	
	/// <summary>
	/// Shared by all instances; an entry leaves the list only in OnDestroy.
	/// </summary>
	private static List<ThrobbingIcon> allThrobbables = new List<ThrobbingIcon>();

	void Start () {
		gameObject.transform.tag = "THROB";
		startScale = gameObject.transform.localScale;
		allThrobbables.Add(this);
	}
	
	void OnDestroy()
	{
		StopThrob();
		allThrobbables.Remove(this);
	}
	
	public static void StopAllThrobs()
	{
		foreach(ThrobbingIcon throbbable in allThrobbables)
		{
			throbbable.StopThrob();
		}
	}

	void Update () {

	}
	
	public void Throb(float duration, float speed, float throbSize)
	{
		StopThrob();
		startScale = transform.localScale;
		targetScale = new Vector3(transform.localScale.x * throbSize, transform.localScale.y * throbSize, transform.localScale.z * throbSize);
		
		// Speed 4 with duration 2 gives 8 oscillations of 0.25 s each; a product below 1 gives 0,
		// and the float division then yields infinity or NaN instead of throwing.
		oscillations = (int) (speed * duration);
		oscilDuration = duration / oscillations;
		
		currOscillation = 0;
		
		if(!isThrobbing)
		{
			isThrobbing = true;
			DoThrob();
		}
		else
		{
			UtilScript.LogError("Already throbbing?!");
		}
	}
	
	public void StopThrob()
	{
		if (!isThrobbing)
		{
			return;
		}
		// A counter above any oscillation count fails the first half of DoThrob's check.
		currOscillation = 9999;
		transform.localScale = startScale;
		gameObject.tag = myTag;
		isThrobbing = false;
	}
	
	void DoThrob()
	{
		try
		{
            if (gameObject != null
                && transform != null)
            {
                if (currOscillation < oscillations || transform.localScale.x != startScale.x)
                {
                    Vector3 targetVector = targetScale;
                    // Odd counts aim back at the rest scale, and even counts aim at the enlarged
                    // target.
                    if (currOscillation % 2 != 0)
                    {
                        targetVector = startScale;
                    }
                    currOscillation++;
                    return;
                }
            }
		    transform.localScale = startScale;
			isThrobbing = false;
		}
		catch (Exception e)
		{
			UtilScript.Log (e.Message);
		}
	}
	
	void ResetScale()
	{
		isThrobbing = false;
		transform.localScale = startScale;
	}
}
