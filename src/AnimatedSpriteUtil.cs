/*
 * Replays a non-looping sprite animation at random intervals. Awake fills missing sprite and
 * animation references from this object. Start makes this object the animation's done listener,
 * turns looping off and starts an endless coroutine that waits, re-enables the sprite and resets
 * the animation. AnimDone can hide the sprite between plays.
 */
using UnityEngine;
using System.Collections;

public class AnimatedSpriteUtil : MonoBehaviour {
	
	/////////////////////////////
	// PUBLIC VARIABLES
	/////////////////////////////	
	public UISprite sprite;
	public UISpriteAnimation spriteAnimation;	
	public bool disableBetweenPlays;
	public float minWait = 3;	
	public float maxWait = 10;
	
	void Awake() {
		if(spriteAnimation==null) {
			spriteAnimation = GetComponent<UISpriteAnimation>();
		}
		if(sprite==null) {
			sprite = GetComponent<UISprite>();			
		}
	}
	
	// Use this for initialization
	void Start () {	
		if(spriteAnimation!=null) {
			spriteAnimation.eventListener = gameObject;
			spriteAnimation.callOnDone = "AnimDone";
		
			if(spriteAnimation.loop) {
				Debug.LogWarning("AnimatedSpriteUtil: animated sprite using util probably shouldn't be looping");
				spriteAnimation.loop = false;
			}
		
			StartCoroutine(Animate());
		}
	}
	
	IEnumerator Animate () {
		while(true) {
			// A fresh wait between minWait and maxWait is drawn for every play.
			yield return new WaitForSeconds(RandomUtil.Rnd(minWait,maxWait));			
			ResetAnim();
		}
	}
	
	void ResetAnim() {
		sprite.enabled = true;
		spriteAnimation.Reset();
	}
	
	void AnimDone() {
		if(disableBetweenPlays)
			sprite.enabled = false;
	}
}
