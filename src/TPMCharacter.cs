/*
 * Gives a character an idle routine that plays a peek animation at random intervals until Kill
 * plays its death animation and sets gotKilled, which ends the loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TPMCharacter : MonoBehaviour {
	public Animation anim;
	public float minWaitForPeek = 3.5f;
	public float maxWaitForPeek = 7.5f;
	public string characterName;
	public string question;
	public string answer1;
	public string answer2;
	public string answer3;
	public string answer4;
	public string videoKey;
	public int correctAnswer;
	
	[HideInInspector]
	public bool gotKilled = false;
	
	// Use this for initialization
	void Start () {
		if (anim == null) {
			anim = GetComponentInChildren<Animation>();
		}
		StartCoroutine("Peek");
	}
	
	IEnumerator Peek() {
		while (!gotKilled) {
			yield return new WaitForSeconds(RandomUtil.Rnd(minWaitForPeek, maxWaitForPeek));
			
			// Kill can happen during the wait, so the flag is checked again before peeking.
			if (!gotKilled) {
				AnimUtil.PlayAnimation(anim, "peek", true);
			}
		}
	}
	
	public void Kill () {
		AnimUtil.PlayAnimation(anim, "death", true);
		gotKilled = true;
	}
}
