using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Target : MonoBehaviour
{
    public enum Anim { NONE, WALK, RUN, DEATH, IDLE, COWER, PEEK, SALUTE, PEEKUP, STARTLED, CHATTING, LAUGH, CRAWL, SLEEP, HIT, CRY, CATIDLE, KICK, CELEBRATE1, CELEBRATE2, FLEE, DEATH_CAR, DEATH_TOWER, TWITCH }

	public int hitPoints = 1;
	
	public Animation anim;
	private string lastAnimation;
	public DetectCorpse detectBodiesCollider;
	public bool onlySeeBodiesWithDetectCollider;
	public bool notSpookedByBodiesAtAll;
	
	[SerializeField]private bool		_isDead = false;
	public int deathPlaysCinematic;
	public Anim deathOverrideAnimation;
	public string overrideDeathSound = string.Empty;
	public bool escapeTriggersGameOver;
	public bool isDailyRewardTarget;
	
	public bool acceptableDeath = true;
	public bool requiredDeath = true;
	
	public bool mustKillInTargetArea;
	public Anim animOnPanic = Anim.RUN;
	public float speedOnPanic = 7f;
	public float speedOnCrawl = 1f;
	public bool mustKillWithEnviro;
	public bool mustKillWhenPanicked;
	public bool mustInjureThenKill;
	public TargetVisuals.Face faceOnPanic = TargetVisuals.Face.SURPRISE;
	public bool playStartledOnPanic = true;
	public Target[] panicIfAllOfTheseDies;
	public VehicleController waypointMover;
	
	[HideInInspector]
	public bool inTargetArea = false;
	[HideInInspector]
	public bool killedByEnviro = false;
	public int headAccesssoryIdx = -1;
	public bool enviroKillHeadExplodes = false;
	public bool nonAnimDeath = false;
	
	private string deathAnimation = "death";
	private string deathAnimation2 = "death02";
	private string deathAnimation3 = "death03";
	private string walkAnimation = "walk";
	private string idleAnimation = "idle";
	private string cowerAnimation = "cower";
	private string runAnimation = "run";
	private string peekAnimation = "peek";
	private string saluteAnimation = "salute";
	private string peekUpAnimation = "peekUp";
	private string startledAnimation = "startled";
	private string chattingAnimation = "chatting";
	private string laughAnimation = "laugh";
	private string crawlAnimation = "crawl";
	private string sleepAnimation = "sleep";
	private string hitAnimation = "bodyShot";
	private string cryAnimation = "cry";
	private string catIdleAnimation = "idle";
	private string kickAnimation = "kick";
	private string celebrate1Animation = "celebrate1";
	private string celebrate2Animation = "celebrate2";
	private string fleeAnimation = "flee";
	private string twitchAnimation = "deadHeadshot";
	private string deathAnimationCar = "carDeath";
	private string deathAnimationTower = "towerDeath";

	private KittensGameController controller;
	private bool _gotSpooked = false;
	[HideInInspector] public bool isInjured = false;
	private HealthBar healthBar;
	
	private float soundSpace = 1.5f;
	private float spaceVariance = 0.5f;
	private float voVol = 0.7f;

	[HideInInspector]
	public TargetVisuals targetVisuals;
	private bool playingCheer = false;
	public bool didReachEscapePointAlive = false;
	private Dictionary<Anim, string> animString = new Dictionary<Anim, string>();

	public bool isDead { get { return _isDead; } set { _isDead = value; } }
	
	[HideInInspector]
	public bool gotSpooked { get { return _gotSpooked; } set { _gotSpooked = value; } }
	
	void Awake () {
		targetVisuals = GetComponentInChildren<TargetVisuals>();
		if (targetVisuals != null) {
			targetVisuals.target = this;
		}
		if (waypointMover == null) {
			waypointMover = GetComponent<VehicleController>();
		}
	}

	// Use this for initialization
	void Start ()
    {
		if (detectBodiesCollider != null) {
			detectBodiesCollider.transform.parent = this.transform;
			detectBodiesCollider.Init(this);
			detectBodiesCollider.collider.enabled = false;
		}

		animString[Anim.WALK] = walkAnimation;
		animString[Anim.RUN] = runAnimation;
		animString[Anim.DEATH] = deathAnimation;
		animString[Anim.IDLE] = idleAnimation;
		animString[Anim.COWER] = cowerAnimation;
		animString[Anim.PEEK] = peekAnimation;
		animString[Anim.SALUTE] = saluteAnimation;
		animString[Anim.PEEKUP] = peekUpAnimation;
		animString[Anim.STARTLED] = startledAnimation;
		animString[Anim.CHATTING] = chattingAnimation;
		animString[Anim.LAUGH] = laughAnimation;
		animString[Anim.CRAWL] = crawlAnimation;
		animString[Anim.SLEEP] = sleepAnimation;
		animString[Anim.HIT] = hitAnimation;
		animString[Anim.CRY] = cryAnimation;
		animString[Anim.CATIDLE] = catIdleAnimation;
		animString[Anim.KICK] = kickAnimation;
		animString[Anim.CELEBRATE1] = celebrate1Animation;
		animString[Anim.CELEBRATE2] = celebrate2Animation;
		animString[Anim.FLEE] = fleeAnimation;
		animString[Anim.DEATH_CAR] = deathAnimationCar;
		animString[Anim.DEATH_TOWER] = deathAnimationTower;
		animString[Anim.TWITCH] = twitchAnimation;

		if (anim == null) {
			anim = GetComponentInChildren<Animation>();
		}
		controller = ObjectBroker.Get<KittensGameController>();
		
		AnimUtil.PlayAnimation(anim, idleAnimation, true);
		PlayMatchingSound(Anim.IDLE);
	}

    public void DoYourThing()
    {
        _isDead = false;
        waypointMover.movementEnabled = true;
        waypointMover.StartMovement();
        if (hitPoints > 1)
        {
            healthBar = ObjectBroker.Get<HealthBar>();
            healthBar.InitHealthBar(hitPoints);
        }

    }

	
	public void StopYourThing() {
		waypointMover.movementEnabled = false;
	}

	public void ReactToGunshot()
	{
		if (isDead || gotSpooked || isDailyRewardTarget) {
			return;
		}
        
		if (playStartledOnPanic) {
			PlayMatchingSound(Anim.STARTLED);
			StartCoroutine(FinishReaction(AnimUtil.PlayAnimation(anim, animString[Anim.STARTLED], true)));
		} else {
			StartCoroutine(FinishReaction(0f));
		}

	}
	
	public void JustRunForEscapePoint() {
		StartCoroutine(FinishReaction(0f));
	}
	
	private IEnumerator FinishReaction(float wait) {
		gotSpooked = true;
		yield return new WaitForSeconds(wait);
		if (targetVisuals != null) {
			targetVisuals.SwitchToFace(faceOnPanic);
		}
		if (animString.ContainsKey(animOnPanic)) {
			AnimUtil.PlayAnimation(anim, animString[animOnPanic], true);
			PlayMatchingSound(animOnPanic);
		} else if (animOnPanic != Anim.NONE) {
			UtilScript.LogWarning("Character "+gameObject.name+" doesn't have animation "+animOnPanic.ToString());
		}
		waypointMover.GotSpooked(speedOnPanic, false);
	}
	
	public void WasHit(TargetHitPoint hitPoint, int dmg = 1) {
		var p = GetComponent<TPMCharacter>();
		if (p) {p.Kill();controller.TpmKilled();}
		if (hitPoint.isInjuryOnly && !isInjured && !isDead) {
			IsInjured();
		}
		else if (healthBar == null || healthBar.TakeHit(dmg)){
			WasKilled(hitPoint.isHead);
		}
	}
	
	public void IsInjured () {
		isInjured = true;
		targetVisuals.SwitchToFace(TargetVisuals.Face.HURT);
		
		runAnimation = crawlAnimation;
		animString[Anim.RUN] = crawlAnimation;
		StartCoroutine(AnimUtil.Anim1ThenAnim2(anim, hitAnimation, crawlAnimation, 0.4f));
		waypointMover.GotSpooked(speedOnCrawl, true);
		gotSpooked = true;
	}
	
	private void Remove() {
		Destroy(gameObject);
	}
	
	public void WasKilled(bool headShot = false, EnviroAnimation.EnviroType enviroType = EnviroAnimation.EnviroType.NONE) {
		float deathDuration = 1.5f; 
		bool wasAlreadyDead = isDead;
		
		if (nonAnimDeath) {
			targetVisuals.PlayQuickDeath();
			isDead = true;
		} else if (targetVisuals.animalType == TargetVisuals.Animal.CAR) {
			if (!isDead && this) {
				StopAllCoroutines();
				isDead = true;
			}
			if (enviroType == EnviroAnimation.EnviroType.NONE && !targetVisuals.headAlreadyExploded) {
                targetVisuals.PlayDeathEffects(true);
				Invoke("Remove", 0.6f);
			}
		} else {
			if (isDead && enviroType == EnviroAnimation.EnviroType.NONE) {
				if (targetVisuals.headAlreadyExploded && headShot) {
					return;
				}
				// animation
				AnimUtil.PlayAnimation(anim, twitchAnimation, false);
				
                targetVisuals.PlayDeathEffects(headShot);
				return; // already dead!
			}
			if (targetVisuals != null) {
                targetVisuals.PlayDeathEffects(headShot);
			} else {
				Debug.LogError("Target " + this.name + " is missing TargetVisuals script, not using correct prefab?");
			}
			
			if (detectBodiesCollider != null) {
				detectBodiesCollider.collider.enabled = true;
			}
			isDead = true;
			if (enviroType == EnviroAnimation.EnviroType.CAR) {
				deathDuration = AnimUtil.PlayAnimation(anim, deathAnimationCar, true);
			} else if (deathOverrideAnimation != Anim.NONE) {
				deathDuration = AnimUtil.PlayAnimation(anim, animString[deathOverrideAnimation], true);
			}
			else if (lastAnimation == runAnimation || lastAnimation == fleeAnimation) {
				deathDuration = AnimUtil.PlayAnimation(anim, deathAnimation3, true);
			} else {
				if (headShot && Random.value > 0.35f && anim.GetClip(deathAnimation2) != null) {
					deathDuration = AnimUtil.PlayAnimation(anim, deathAnimation2, true);
				} else {
					deathDuration = AnimUtil.PlayAnimation(anim, deathAnimation, true);
				}
			}
			if (!headShot) {
				PlayMatchingSound(Anim.DEATH);
			}
		
		}
		StopAllCoroutines(); // just in case
		waypointMover.movementEnabled = false;
		if (controller && !wasAlreadyDead) controller.ReportDeath(this, headShot, gotSpooked);
		
		// start cinematic, with delay
		if (deathPlaysCinematic > 0) { // this the index number
			StartCoroutine(PlayAndUnlockCinematic(deathDuration + 1f));
		}
	}
	
	private IEnumerator PlayAndUnlockCinematic (float wait) {
		yield return new WaitForSeconds(wait);
		if (controller.missionSucceeded) {
			Debug.LogError("Play cinematic: "+deathPlaysCinematic);
			if (deathPlaysCinematic == 3) {
				KeychainPrefs.SetInt(Videos.cinVideo3Key, 1);
				#if (!UNITY_IPAD && !UNITY_IPHONE) || UNITY_EDITOR
				Handheld.PlayFullScreenMovie(Videos.cinematic3Name+".mp4", Color.black, FullScreenMovieControlMode.Full);
				#endif
			}
		}
	}
	
	public void HitByExplosion () {
		if (hitPoints > 1) return;
		WasKilled();
	}
	
	public void PlayCheer () {
		playingCheer = true;
		waypointMover.movementEnabled = false;
		StopAllCoroutines();
		
		Anim cheerAnim = Anim.CELEBRATE1;
		if (Random.value > 0.35f) {
			cheerAnim = Anim.CELEBRATE2;
		}
		if (animString.ContainsKey(cheerAnim)) {
			AnimUtil.PlayAnimation(anim, animString[cheerAnim], true);
			PlayMatchingSound(cheerAnim);
		}
	}
	public void PlayAnimation (Anim animToPlay, float delay) {
		PlayMatchingSound(animToPlay, delay);
		StartCoroutine(PlayAnimationDelayed(animToPlay, delay));
	}
	
	private IEnumerator PlayAnimationDelayed (Anim animToPlay, float delay) {
		yield return new WaitForSeconds(delay);
		if (!playingCheer && !_isDead && !gotSpooked && animString.ContainsKey(animToPlay)) {
			AnimUtil.PlayAnimation(anim, animString[animToPlay], true);
			lastAnimation = animString[animToPlay];
		}
	}
	
	private void PlayMatchingSound(Anim animToPlay, float delay = 0f) {
		switch (animToPlay) {
			case Anim.DEATH:
				if (!string.IsNullOrEmpty(overrideDeathSound)) {
					SoundManager.instance.PlaySoundFromResourcesDelayed(overrideDeathSound, null, delay, false, voVol, false);
				} else {
					switch (targetVisuals.animalType) {
						case TargetVisuals.Animal.CAT:
							SoundList.PlaySoundDelayed(SoundList.voCatDeath, delay, voVol, true, gameObject.GetInstanceID());
						break;
						case TargetVisuals.Animal.DOG:
							SoundList.PlaySoundDelayed(SoundList.voDogDeath, delay, voVol, true, gameObject.GetInstanceID());
						break;
					}
				}
			break;
			case Anim.COWER:
				switch (targetVisuals.animalType) {
					case TargetVisuals.Animal.DOG:
						SoundList.PlaySoundDelayedRepeated(gameObject.GetInstanceID(), SoundList.voDogCower, delay, 5, soundSpace, spaceVariance, voVol, true);
					break;
					case TargetVisuals.Animal.CAT:
					break;
				}
			break;
			case Anim.STARTLED:
				switch (targetVisuals.animalType) {
					case TargetVisuals.Animal.DOG:
						SoundList.PlaySoundDelayed(SoundList.voDogStartle, delay, voVol, true, gameObject.GetInstanceID());
					break;
					case TargetVisuals.Animal.CAT:
					break;
				}
			break;
			case Anim.LAUGH:
				switch (targetVisuals.animalType) {
					case TargetVisuals.Animal.DOG:
						SoundList.PlaySoundDelayed(SoundList.voDogLaugh, delay, voVol, true, gameObject.GetInstanceID());
					break;
					case TargetVisuals.Animal.CAT:
					break;
				}
			break;
			case Anim.CHATTING:
				switch (targetVisuals.animalType) {
					case TargetVisuals.Animal.DOG:
						SoundList.PlaySoundDelayedRepeated(gameObject.GetInstanceID(), SoundList.voDogChat, delay, 6, soundSpace, spaceVariance, voVol, true);
					break;
					case TargetVisuals.Animal.CAT:
					break;
				}
			break;
			case Anim.CRY:
				switch (targetVisuals.animalType) {
					case TargetVisuals.Animal.CAT:
						SoundList.PlaySoundDelayedRepeated(gameObject.GetInstanceID(), SoundList.voCatCry, delay, 6, soundSpace, spaceVariance, 0.3f, true);
					break;
					case TargetVisuals.Animal.DOG:
					break;
				}
			break;
		}
	}
	
	public void EscapePointReached() {
		if (isDead) return;
		didReachEscapePointAlive = true;
		
		if ((requiredDeath || escapeTriggersGameOver) && controller) {
			controller.ReportEscape();
		} else {
			controller.ReportNonRequiredEscape();
		}
		StopYourThing();
		Destroy(gameObject);
		
	}
	
	public void ScanForBodies(List<Target> allTargets, bool calledFromCorpseDetection = false) {
		
		if (panicIfAllOfTheseDies != null && panicIfAllOfTheseDies.Length > 0) {
			// special case, only panic if all of them in the array are dead
			bool isAnyAlive = false;
			for (int i=0;i<panicIfAllOfTheseDies.Length;i++) {
				if (!panicIfAllOfTheseDies[i]) {
					Debug.LogWarning("Empty object in panicIfAllOfTheseDies array on object "+name);
				} else {
					if (!panicIfAllOfTheseDies[i].isDead) {
						isAnyAlive = true;
					}
				}
			}
			if (!isAnyAlive) {
				ReactToGunshot();
			}
			return;
		}
		
		if (!calledFromCorpseDetection && onlySeeBodiesWithDetectCollider) {
			return;
		}
		
		if (notSpookedByBodiesAtAll) {
			return;
		}
		
		foreach (Target t in allTargets) {
			if (t == this) continue;
			if (!t.isDead) continue;
			if (waypointMover.currFacingDirection == VehicleController.Direction.Left) {
				if (t.transform.position.x < transform.position.x) {
					ReactToGunshot();
					continue;
				}
			}
			if (waypointMover.currFacingDirection == VehicleController.Direction.Right) {
				if (t.transform.position.x > transform.position.x) {
					ReactToGunshot();
					continue;
				}
			}
		}
	}
	
	public void OnTriggerEnter(Collider other)
    {
		if(other.CompareTag("TargetArea"))
        {
			inTargetArea = true;
		}
		else if(other.CompareTag("EnviroElement"))
        {
			EnviroAnimation enviro = other.gameObject.GetComponent<EnviroAnimation>();
			if(enviro != null) {
                if (enviro.killTargetOnHit)
                {
                    killedByEnviro = true;
                    WasKilled(false, enviro.type);
                }
			}
		}
        else if(other.CompareTag("CorpseDetector"))
        {
			DetectCorpse hit = other.gameObject.GetComponent<DetectCorpse>();
			if (hit == null) { return; }
			Target hisChar = hit.character;
			if(hisChar != null && hisChar.isDead)
            {
				List<Target> wrapper = new List<Target>();
				wrapper.Add(hisChar);
				ScanForBodies(wrapper, true);
			}
		}
	}
	
	public void OnTriggerExit(Collider other)
    {
		if(other.CompareTag("TargetArea"))
        {
			inTargetArea = false;
		}
	}
		
	public void GotCaught(bool playDeathAnim) {
		
		if (isDead) {
			return;
		}
		StopAllCoroutines();
		isDead = true;
		waypointMover.movementEnabled = false;
		if (playDeathAnim) {

            Debug.Log("Play DeathAnimation");
			AnimUtil.PlayAnimation(anim, deathAnimation, true);
			PlayMatchingSound(Anim.DEATH);
		}
		if (controller) controller.ReportProtectantKilled();
	}
}
