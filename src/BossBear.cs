/*
 * Drives a boss bear enemy whose damage carries across appearances. Each spawn restores saved
 * health, appearance and hit counts from KeychainPrefs, an escape jump saves them again, and a
 * kill resets them. Spawn picks a hat and texture for the current scene; hits can knock the hat
 * loose, apply a scorch lightmap and update the HUD bar. While active, the bear taunts on a timer
 * and sidesteps by coroutine. CanSpawn gates each new appearance on the lifetime distance
 * travelled since the last one.
 */
using System.Collections;
using UnityEngine;

public class BossBear : CoinGoblin {
	
	/// <summary>
	/// These KeychainPrefs keys are shared by Spawn, DoJump, CanSpawn and the kill reset; health is
	/// stored as a fraction of starting hit points.
	/// </summary>
	private static string BOSS_HEALTH_PARAM = "BossHlthParam";
	private static string BOSS_TIMES_APPEARED_PARAM = "BossTimesAppearedParam";
	private static string BOSS_TIMES_HIT_PARAM = "BossTimesHitParam";
	
	
	public Animation anim;
	private int timesAppeared;
	private int timesHit;
    private Transform myHat;
	public Transform bearHeadLocator;
	public Renderer bearRenderer;
	public HatPool.HatType forestHat;
	public string forestTexture;
	public HatPool.HatType egyptHat;
	public string egyptTexture;
	private HatPool.HatType hatToUse;
	private string textureToUse;
	private HatPool hatPool;
	
	public Transform spineTransform;
	public Texture scorchLightmap;
	
    string[] soundBearEntrance = new string[] {
        "Sounds/Game/SndGame_bear_roar2",
        "Sounds/Game/SndGame_bear_die1"
    };
	
    string[] sound_damage = new string[] {
        "Sounds/Game/SndGame_bear_grunt1",
        "Sounds/Game/SndGame_bear_grunt2",
        "Sounds/Game/SndGame_bear_grunt3"
    };
	
    string[] sound_move = new string[] {
        "Sounds/Game/SndGame_bear_hit1",
        "Sounds/Game/SndGame_bear_hit2",
        "Sounds/Game/SndGame_bear_hit3"
    };
	
	private bool isSidestepping;
	
	public bool isJumping;
	
	string[] sound_escape = new string[] {
    	"Sounds/Game/SndGame_bear_taunt2",
        "Sounds/Game/SndGame_bear_taunt3",
        "Sounds/Game/SndGame_bear_taunt4"
    };
	
	string soundBearDie = "Sounds/Game/SndGame_bear_die2";
	string[] taunt_animations = new string[] {
		"giant_idle3",
		"giant_attack"
	};
	
	private float[] firstSpawns = new float[] {
		5000f,
		5000f,
		7000f,
	};
	
	/// <summary>
	/// Returns any current hat first so that only the new one is attached. The hat is parented to
	/// the head locator with its collider off and its physics kinematic, so it follows the
	/// animation. A texture that fails to load falls back to EnemyManager's default teddy texture.
	/// </summary>
	private void GetBossOutfit() {
		if (hatPool == null) {
			hatPool = HatPool.instance;
		}
		ReturnHatToPool();
		
		myHat = hatPool.GetSpecificHat(hatToUse);
        if (myHat != null) {
            myHat.parent = bearHeadLocator;
            myHat.localPosition = Vector3.zero;
			myHat.localRotation = Quaternion.Euler(0f, 0f, 270f);
            myHat.localScale = Vector3.one;
			myHat.collider.enabled = false;
			if (myHat.rigidbody != null) {
				myHat.rigidbody.isKinematic = true;
			}
            myHat.gameObject.active = true;
        }
		
		bearRenderer.material.mainTexture = (Texture2D)Resources.Load("Textures/" + textureToUse, typeof(Texture2D));
		if (bearRenderer.material.mainTexture == null) {
			Debug.LogError("Failed to load outfit texture - " + textureToUse);
			bearRenderer.material.mainTexture = EnemyManager.instance.defaultTeddyTex;
		}
	}
	
	/// <summary>
	/// Only a hat with a rigidbody is knocked off. It is unparented, pushed up by 200 to 399 and
	/// sideways by -100 to 99 (integer Random.Range excludes the maximum), made physical, and
	/// returned to the pool after 5 seconds.
	/// </summary>
	private void DropHat () {
		if (myHat != null) {
			if (myHat.rigidbody != null) {
				myHat.parent = null;
				myHat.rigidbody.AddForce(0f, (float)UnityEngine.Random.Range(200, 400), (float)UnityEngine.Random.Range(-100, 100));
				myHat.rigidbody.isKinematic = false;
				myHat.collider.enabled = true;
				StartCoroutine(DelayReturnHat());
			}
		}
	}
	
	private IEnumerator DelayReturnHat () {
		yield return new WaitForSeconds(5f);
		ReturnHatToPool();
	}
	
	/// <summary>
	/// Does nothing without a hat. Otherwise it reparents the hat under the pool, restores
	/// kinematic physics before HatPool.ReturnHat, and clears myHat so later calls skip it.
	/// </summary>
	private void ReturnHatToPool() {
		if (myHat != null) {
            myHat.parent = hatPool.transform;
            myHat.localPosition = Vector3.zero;
            myHat.localScale = Vector3.one;
			if (myHat.rigidbody != null) {
				myHat.rigidbody.isKinematic = true;
			}
            hatPool.ReturnHat(myHat);
            myHat = null;
		}
	}
	
	protected override void Awake () {
		base.Awake();
		hitPoints = (int)GameParameters.bossBearHealth;
		startHitPoints = hitPoints;
	}
		
	protected override void Start () {
		base.Start();
		
		Truck.instance.GetComponent<TurningManager>().AddBendyMat(bearRenderer.material);
		
		// Mixing transforms limit these clips to the spine and its children, so taunts, hit
		// reactions and the sidestep layer over the idle clip.
		foreach (string animation in taunt_animations) {
			if (anim[animation] != null) {
				anim[animation].AddMixingTransform(spineTransform);
			}
		}
		if (anim["giant_hit1"] != null) {
			anim["giant_hit1"].AddMixingTransform(spineTransform);
		}
		if (anim["giant_sidestep"] != null) {
			anim["giant_sidestep"].AddMixingTransform(spineTransform);
		}
		
	}
	
	public override void Spawn () {
		base.Spawn();
		
		// Any scene not named "egypt" uses the forest hat and texture.
		if (RoadTileManager.instance.GetCurrentSceneInfo().sceneName == "egypt") {
			hatToUse = egyptHat;
			textureToUse = egyptTexture;
		} else {
			hatToUse = forestHat;
			textureToUse = forestTexture;
		}
		
		ReturnHatToPool();
		GetBossOutfit();
		numExtraBears = 0;
		isJumping = false;
		KeychainPrefs.SetInt("numBossBearsSeen", KeychainPrefs.GetInt("numBossBearsSeen") + 1);
		// The spawn-time total of lifetime distance plus this run's distance is the baseline that
		// CanSpawn subtracts.
		KeychainPrefs.SetInt("lastBearDistance", KeychainPrefs.GetInt("lifetimeDistance", 0) + GameController.instance.distance);
		
		// Resumes saved health. For example, a stored 0.5 with 200 starting hit points gives 100;
		// the cast truncates, and a missing value means full health.
		hitPoints = (int)(KeychainPrefs.GetFloat(BOSS_HEALTH_PARAM, 1f) * startHitPoints);
		
		timesAppeared = KeychainPrefs.GetInt(BOSS_TIMES_APPEARED_PARAM, 0) + 1;
		timesHit = KeychainPrefs.GetInt(BOSS_TIMES_HIT_PARAM, 0);
		
		// Clears the scorch lightmap while health is at least 67% of the start, the same threshold
		// Hit uses to apply it.
		if (hitPoints >= 0.67f*startHitPoints) {
			bearRenderer.material.SetTexture("_LightmapTex", null);
		}
		
		isSidestepping = false;
	}
	
	protected override void OnActivated () {
		Hud.instance.SetBossBearHealthBar(KeychainPrefs.GetFloat(BOSS_HEALTH_PARAM, 1f));
		Hud.instance.ToggleBossBearHealthBar(true);
	}
	
	protected override void StartAnimations () {
		AnimUtil.PlayAnimation(anim, "giant_idleEdit", false, 1.4f);
		InvokeRepeating("TauntAnimation", UnityEngine.Random.Range(2.5f, 3.5f), UnityEngine.Random.Range(8f, 13f));
	}
	
	/// <summary>
	/// Called by InvokeRepeating and skipped while inactive or sidestepping. It blends a random
	/// taunt in at weight 100 over 0.3 seconds at 0.65 speed, then roars and shakes the camera.
	/// </summary>
	private void TauntAnimation () {
		if (!isActive) return;
		if (!isSidestepping) {
			string animToPlay = taunt_animations[Random.Range(0, taunt_animations.Length)];
			anim[animToPlay].speed = 0.65f;
			anim.Blend(animToPlay, 100f, 0.3f);
			PlayEntranceSounds();
		}
	}
	
	protected override void StopAnimations () {
		AnimUtil.StopAnimations(anim);
	}
	
	protected override void PlayEntranceSounds () {
		SoundManager.instance.PlaySoundFromResources(soundBearEntrance, HornSource, false, HornSource.volume, false, false, 0.45f);
		DeathCameraShake();
	}
	
	public override void PlayDamageSounds () {
		// Grunts only when the horn source is idle, so damage sounds do not overlap; separately,
		// each call has a 10% chance to knock the hat off.
		if (!HornSource.isPlaying) {
			SoundManager.instance.PlaySoundFromResources(sound_damage, HornSource,
				false, 1.0f, false, false, 0.45f);
			
		}
		float temp = 0.1f;
		if (UnityEngine.Random.value < temp) {
			DropHat();
		}
	}

	public override void PlayDamageParticles() {
	}
	
	public override void DeactivateDamageParticles() {
	}
	
	/// <summary>
	/// timesHit feeds the analytics bucket and is saved on escape.
	/// </summary>
	protected override void Hit(int dmg, bool forceCrit = false) {
		timesHit++;
		base.Hit(dmg, forceCrit);
		PlayDamageAnim();
		
		if (hitPoints < 0.67f*startHitPoints) {
			bearRenderer.material.SetTexture("_LightmapTex", scorchLightmap);
		}
	}
	
	protected override void UpdateHealthUI () {
		Hud.instance.SetBossBearHealthBar((float)hitPoints / (float)startHitPoints);
	}
	
	public override void PlayDamageAnim() {
		// Skips the hit reaction while the giant_idle3 taunt plays, so the taunt is not cut off.
		if (!anim.IsPlaying("giant_idle3")) {
			anim["giant_hit1"].blendMode = AnimationBlendMode.Blend;
			anim.Blend("giant_hit1", 1f, 0f);
		}
	}
	
	/// <summary>
	/// The coroutine sets isSidestepping before its first wait, so only one sidestep runs at a
	/// time.
	/// </summary>
	protected override void DoSwerve () {
		if (!isHovering || isSidestepping) return;
		StartCoroutine("SidestepRoutine");
	}
	
	private IEnumerator SidestepRoutine () {
		
		isSidestepping = true;
			yield return new WaitForSeconds(UnityEngine.Random.Range(3f, 6f)*GameController.timeScale);
			DeathCameraShake();
			SoundManager.instance.PlaySoundFromResources(sound_move, HornSource,
				false, HornSource.volume, false, false, 0.45f);
			
			anim.Blend("giant_sidestep", 100f, 0f);
			
			float swerveOffset1 = 0f;
			float swerveOffset2 = 0f;
			
			// From the centre, the bear feints 20% of swerveAmount one way and then moves fully
			// the other way: with swerveAmount 2 and swerveRight, it goes to 0.4 then -2. From an
			// offset, it overshoots by 20% and then returns: -2 gives -2.4 then 0.
			if (swerveOffset == 0f) {
				bool swerveRight = Random.value < 0.5f;
				swerveOffset1 = swerveRight ? swerveAmount*0.2f : swerveAmount*-0.2f;
				swerveOffset2 = swerveRight ? -swerveAmount : swerveAmount;
			} else if (swerveOffset != 0f) {
				swerveOffset1 = swerveOffset*1.2f;	//overshoot slightly
				swerveOffset2 = 0f;
			}
			
			yield return new WaitForSeconds(0.3f);
			if (!isHovering) {
				yield break;
			}
			swerveOffset = swerveOffset1;
			yield return new WaitForSeconds(0.3f);
			if (!isHovering) {
				yield break;
			}
			swerveOffset = swerveOffset2;
			yield return new WaitForSeconds(0.3f);
			
		anim.Stop("giant_sidestep");
		isSidestepping = false;
	}
	
	protected override void PlayDeathAnimations () {
		SoundManager.instance.PlaySoundFromResources(soundBearDie, HornSource,
				false, HornSource.volume, false, false, 0.45f, false);
		
		//Crate!
		int alloc = (int)GameParameters.bossRubiesRewarded;
		// Awards bossRubiesRewarded as Bucks through the crate popup; KeepCrateInvisible then
		// hides the crate renderer.
		Hud.instance.cratePopup.Move3DObjNoCrate(GrenadeManager.GrenadeType.Bucks, false, alloc, transform.position,
			false,InventoryManager.ComsumableType.Bucks);
		StartCoroutine("KeepCrateInvisible");
		
		anim.CrossFade("giant_death");
		Invoke("DeathCameraShake", 0.5f);
		
		KeychainPrefs.SetInt("numBossBearsKilled", KeychainPrefs.GetInt("numBossBearsKilled") + 1);
		GameController.instance.ScorePoints((int)GameParameters.bossPoints);
		SendFlurryEvent();
		
		// A kill resets saved health to full and the counters to zero, so the next boss starts
		// fresh and CanSpawn waits the after-death distance.
		KeychainPrefs.SetFloat(BOSS_HEALTH_PARAM, 1f);
		KeychainPrefs.SetInt(BOSS_TIMES_APPEARED_PARAM, 0);
		KeychainPrefs.SetInt(BOSS_TIMES_HIT_PARAM, 0);
		
		CancelInvoke("TauntAnimation");
	}
	
	private void DeathCameraShake() {
		Truck.instance.cameraShake.QuickShake(0.4f);
	}
	
	/// <summary>
	/// Disables the crate renderer again at the end of each of 20 frames, not just once.
	/// </summary>
	private IEnumerator KeepCrateInvisible () {
		int x = 0;
		while (x < 20) {
			PopupCrate.instance.nonExplodeRenderer.enabled = false;
			yield return new WaitForEndOfFrame();
			x++;
		}
	}
	
	/// <summary>
	/// Empty because PlayDeathAnimations plays the death sound itself.
	/// </summary>
	protected override void PlayDeathSounds () {
	}
	
	public override void DoExit () {
		SetSwerve(0f);
		StartCoroutine("DoJump");
	}
	
	/// <summary>
	/// After 0.3 seconds, it stops taunts and animation and raises the bear 3 units over 0.3
	/// seconds; lerping from the current height each frame eases it toward the target. Only after
	/// that are the HUD health and the counters saved for the next appearance.
	/// </summary>
	private IEnumerator DoJump () {
		yield return new WaitForSeconds(0.3f);
		isJumping = true;
		CancelInvoke("TauntAnimation");
		DeathCameraShake();
		SoundManager.instance.PlaySoundFromResources(sound_escape, HornSource,
				false, HornSource.volume, false, false, 0.45f);
		
		anim.Stop();
		float startTime = Time.time;
		Vector3 temp = transform.localPosition;
		float targetY = temp.y + 3f;
		while (Time.time < startTime + 0.3f) {
			temp = transform.localPosition;
			temp.y = Mathf.Lerp(temp.y, targetY, (Time.time-startTime)/0.3f);
			transform.localPosition = temp;
			yield return new WaitForEndOfFrame();
		}
		KeychainPrefs.SetFloat(BOSS_HEALTH_PARAM, Hud.instance.GetBossBearHealth());
		KeychainPrefs.SetInt(BOSS_TIMES_APPEARED_PARAM, timesAppeared);
		KeychainPrefs.SetInt(BOSS_TIMES_HIT_PARAM, timesHit);
		
	}
	
	public override void AddDistance () {
		int distancePassed = GameController.instance.distance;
		KeychainPrefs.SetInt("lifetimeDistance", KeychainPrefs.GetInt("lifetimeDistance", 0) + distancePassed);
	}
	
	public override bool CanSpawn () {
		if ((int)GameParameters.showBossBear == 0) return false;
		
		// For example, a lifetime of 10000, a current run of 500 and the last bear at 9000 give
		// 1500.
		int distSinceLastBear = KeychainPrefs.GetInt("lifetimeDistance", 0) + GameController.instance.distance - KeychainPrefs.GetInt("lastBearDistance", 0);
		float hp = KeychainPrefs.GetFloat(BOSS_HEALTH_PARAM, 0f);
		
		// A stored health of exactly 1, written after a kill, waits bossBearDistanceAfterDeath;
		// any other value, including the default 0 when nothing is stored, waits bossBearDistance.
		if (hp == 1f) {
			return distSinceLastBear >= (float)GameParameters.bossBearDistanceAfterDeath;
		} else {
			return distSinceLastBear >= (float)GameParameters.bossBearDistance;
		}
		
	}
	
	/// <summary>
	/// Buckets the counts for StatsTracking. Five or more appearances become "5+"; 15 hits become
	/// "11-20", any count up to 5 becomes "1-5", and 100 or more becomes "100+".
	/// </summary>
	private void SendFlurryEvent () {
		string timesAppearedString = timesAppeared.ToString();
		if (timesAppeared >= 5) {
			timesAppearedString = "5+";
		}
		
		string timesHitString = "100+";
		if (timesHit <= 5) {
			timesHitString = "1-5";
		} else if (timesHit <= 10) {
			timesHitString = "6-10";
		} else if (timesHit <= 20) {
			timesHitString = "11-20";
		} else if (timesHit <= 40) {
			timesHitString = "21-40";
		} else if (timesHit <= 60) {
			timesHitString = "41-60";
		} else if (timesHit <= 99) {
			timesHitString = "61-99";
		}
		
		 StatsTracking.logEvent("BossBearKilled",
			new string[] {"TimesAppeared", "TimesHit"},
			new string[] {timesAppearedString, timesHitString});
    }
		 
}
