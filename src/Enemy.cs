/*
 * Runs one pooled bear-on-vehicle enemy from spawn to death. Awake caches the child components and
 * hides the object, and Spawn re-enables it and resets its per-life state. LateUpdate then moves
 * it each frame through phases: driving in, turning to run parallel to the truck, holding position
 * or claiming a free truck z slot, jumping on, and staying locked to the truck. Damage arrives
 * through ApplySimpleDamage, ApplyDamageFromExplosion, the napalm, dart and plunger coroutines and
 * HitByNonExploding, and each of these can end in PlayDeathSequence, Kill or SwerveAndDie. Kill
 * and KillImmediately free the truck slot and the diffusion agent through RemoveEnemyFromWave.
 * Optional extra bears stacked on top are knocked off one per hit, or all at once on a jump or a
 * death.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Enemy : MonoBehaviour {
	/// <summary>
	/// Each Enemy's Awake overwrites this, so with several pooled enemies it points at whichever
	/// one woke last.
	/// </summary>
	public static Enemy instance = null;
	
	/// <summary>
	/// When an explosion kills the enemy closer than this to the truck, true is passed as the
	/// second argument of both ApplyExplosion calls.
	/// </summary>
	private float minDistForFlyover = 15f;
	
	public bool bombsCauseInstantDeath;
	public bool isCrateBear;
	
	/// <summary>
	/// Spawn sets this to GameParameters.bearStartHealth, and ApplySimpleDamageNoDeath never lets
	/// it go below 0.
	/// </summary>
	[HideInInspector]
	public int health = 20;
	public int maxCoins = 3;
	
	/// <summary>
	/// Half-width of the z band around the road centre where a side-spawned enemy starts its turn;
	/// each spawn widens it by a random 0..1 stored in startTurnAtOffset.
	/// </summary>
	private float startTurnToTruckAt = 9f;
	private float durationTurnToTruck = 0.5f;
	/// <summary>
	/// Distance in x behind the truck at which the enemy either claims a truck z slot or, if none
	/// is free, enters the holding pattern.
	/// </summary>
	public float holdingPatternAt = 10f;
	/// <summary>
	/// Once xDistToTruck is at or below this, LateUpdate starts JumpOnTruck.
	/// </summary>
	public float howCloseBeforeJump = 3f;

	/// <summary>
	/// While on the truck, LateUpdate pins x to truck x plus this offset and y to lockToTruckY
	/// every frame, leaving z alone.
	/// </summary>
	public float lockToTruckXOffset = 0.8f;
	public float lockToTruckY = 1.12f;
	/// <summary>
	/// Base pause between the jump finishing and the attack animation; JumpOnTruck scales it by
	/// 1/sqrt(current wave count).
	/// </summary>
	private float waitBeforeAttackAnim = 0.6f;
	private float damageFrequencyMin = 1.3f;
	private float damageFrequencyMax = 1.95f;
	/// <summary>
	/// Spawn sets this to waitBeforeAttack, and LateUpdate compares it with timeCloseToTruck before
	/// calling AttackTruck.
	/// </summary>
	private float damageFrequencyCurr = 0.8f;
	private float waitBeforeAttack = 1.6f;
	
	
	
	public Renderer[] subObjRenderer;
	private bool isCarryingCrate = false;
	[HideInInspector]
	public int hitsSoFar = 0;
	private Animation anim;

	private bool turnFinished = false;
	/// <summary>
	/// Holding pattern and final approach are separate phases: a hold can turn into final approach,
	/// and both flags are cleared once the jump completes.
	/// </summary>
	public bool isHoldingPattern = false;
	public bool isOnFinalApproach = false;
	
	public Renderer shadowMap;
	
	/// <summary>
	/// Signed x gap to the truck taken when the hold starts, so the enemy keeps that gap while the
	/// truck moves; enemy x 92 with truck x 100 stores -8.
	/// </summary>
	private float holdingPatternX;
	
	/// <summary>
	/// Current forward speed. The catch-up, swerve and death code change it, and LateUpdate's
	/// catch-up block pulls it back toward origSpeed.
	/// </summary>
	public float speed;
	/// <summary>
	/// Speed rolled at spawn; it serves as the baseline that the catch-up clamp and
	/// SwerveAndLiveRoutine restore.
	/// </summary>
	private float origSpeed;
	
	public int points = 10;
	private int attacksMade = 0;
	private int invulnerableHits = 0;	//this is for ensuring tap to hit goes away if the player has no mallets
	
	private float distanceToExplosion;
	/// <summary>
	/// Truck z slot from EnemyManager.GetAvailableTruckZ. RemoveEnemyFromWave sets it to 1001 after
	/// release, and values of 1000 or more are never released again.
	/// </summary>
	[HideInInspector]
	public float truckZ;
	
	/// <summary>
	/// Seconds spent locked to the truck this life; only Spawn resets it.
	/// </summary>
	private float timeCloseToTruck = 0f;
	
	private Transform target;
	
	public bool running;
	
	
	[HideInInspector]
	public bool reachedTruck;
	[HideInInspector]
	public bool isJumping;
	[HideInInspector]
	public bool jumpComplete = false;
	[HideInInspector]
	public bool isDying = false;
	public bool thorZapped = false;
	[HideInInspector]
	public bool isSleeping = false;
	
	
	public string[] anim_run = new string[] {"idle"};
	private string[] anim_specialIdle = {"idle1Edit", "idle2Edit", "idle3Edit", "idle4Edit", "idle5Edit", "idle6Edit"};
	private string[] anim_bearStackTaunt = {"idle1Edit", "idle2Edit", "idle3Edit", "idle4Edit", "idle5Edit"};
	private string[] anim_enter = new string[] {"enter2Edit"};
	private string[] anim_swerve = new string[] {"damaged"};
	public string[] anim_flail = new string[] {"flailing"};
	public string[] anim_jump = {"bear_jumpToTruck"};
	private string[] anim_death = new string[] {"bear_deathBellyFlopEdit", "death1", "death3", "death4"};
	private string[] anim_bike_death = new string[] {"death5"};
	private string[] anim_deathPose = {"deathPose"};
	private string[] anim_hit = {"truckHit"};
	private string[] anim_gotHit = {"hit2Edit"};
	private string[] anim_wrenchHit = {"hit1"};
	private string[] anim_attack = new string[] {"bear_attackTruckEdit"};
	private string[] anim_hitFromLeft = new string[] {"hitFromLeft"};
	private string[] anim_hitFromRight = new string[] {"hitFromRight"};
	
	public string[] sound_attack = new string[] {"Sounds/Game/SndGame_bear_attack1", "Sounds/Game/SndGame_bear_attack2", "Sounds/Game/SndGame_bear_attack3", "Sounds/Game/SndGame_null", "Sounds/Game/SndGame_null", "Sounds/Game/SndGame_null", "Sounds/Game/SndGame_null"};
	public string[] sound_hurt = new string[] {"Sounds/Game/SndGame_bear_hit1", "Sounds/Game/SndGame_bear_hit2", "Sounds/Game/SndGame_bear_hit3", "Sounds/Game/SndGame_null", "Sounds/Game/SndGame_null"};
	public string[] sound_death = new string[] {"Sounds/Game/SndGame_bear_die1", "Sounds/Game/SndGame_bear_die2", "Sounds/Game/SndGame_bear_die3"};
	public string[] sound_tires = new string[] {"Sounds/Game/SndGame_tire_squeal1"};
	public string[] sound_vehicle_explosion = new string[] {"Sounds/Game/SndGame_explosion_close1", "Sounds/Game/SndGame_explosion_close2"};
	public string[] sound_vehicle_crash = new string[] {"Sounds/Game/SndGame_motorcycle_crash1", "Sounds/Game/SndGame_motorcycle_crash2"};
	public string[] sound_bounce = new string[] {"Sounds/Game/SndGame_bear_fall1", "Sounds/Game/SndGame_bear_fall2"};
	public string[] sound_fire = new string[] {"Sounds/Game/SndGame_bear_scream1", "Sounds/Game/SndGame_bear_scream2"};
	public string[] sound_jump = new string[] {"Sounds/Game/SndGame_bear_jump1", "Sounds/Game/SndGame_bear_jump2", "Sounds/Game/SndGame_bear_jump3"};
	private string[] sound_bear_yawn = new string[] {"Sounds/Game/SndGame_bear_yawn2", "Sounds/Game/SndGame_bear_yawn3"};
	private string[] sound_bear_snore = new string[] {"Sounds/Game/SndGame_bear_snore2"};
	

	public bool useHealthBar;
	public GameObject healthbarPrefab;
	private GameObject myUnitHUD;

	public float FireSoundDelay = 1f;
	
	private int diffusionCheckEveryFrames = 3;
	private Quaternion origRot;
	
	[HideInInspector]
	public EnemyCharacter myEnemyCharacter;	//access for things from the char mesh
	[HideInInspector]
	public EnemyVehicle myEnemyVehicle;	//access for things from the vehicle mesh
	private Transform myTransform;
	
	[HideInInspector]
	public UISlider healthBar;
	[HideInInspector]
	public bool finishedSpawning;

	
	/// <summary>
	/// Spawn reads startSide from this: 0 means the enemy already faces +x and skips the turn, and
	/// any other value means a side spawn that turns later.
	/// </summary>
	[HideInInspector]
	public EnemyManager.SpawnLocInfo mySpawnInfo;
	public AudioSource enemyCharacterSounds;
	public AudioSource enemyBikeSounds;
	
	/// <summary>
	/// Handed to CollabDiffusion on every diffusion update along with this enemy's GameObject.
	/// </summary>
	public Vector2[] offsetsToBlock;
	public Transform coinSpawn;
	public AudioSource fireScreamAudioSource;
	
	/// <summary>
	/// Fraction-per-second factor for the z lerp in DiffuseMyZ; each call resets it to 0.6, or to 8
	/// while avoiding.
	/// </summary>
	private float zSpeed = 1.3f;
	
	/// <summary>
	/// Filled once in Awake, so DeActivate and Spawn toggle exactly the children that existed at
	/// that moment.
	/// </summary>
	private Renderer[] allChildRenderers;
	private Collider[] allChildColliders;
	private Rigidbody[] allChildRigidbodies;
	
	[HideInInspector]
	public bool isActive = false;
	
	private float useZTarget = 0f;
	[HideInInspector]
	public bool isZapped = false;
	[HideInInspector]
	public bool isZappedToDeath = false;
	
	/// <summary>
	/// DeathSequence and the wrench death pick one at random as the z part of the tumble impulse.
	/// </summary>
	private float[] zTumbleImpulses = {160f, -160f, 80f, -80f, 0f};

	/// <summary>
	/// DiffuseMyZ updates the face expression once its own frame counter passes this value, which
	/// is about every 51 calls.
	/// </summary>
	private int framesBetweenEyeCheck = 50;
	private DamageState currentDamageState;
	
	private EngineSounds engineSounds;
	
	/// <summary>
	/// Frames left before the next attempt at a special idle or taunt; LateUpdate counts it down.
	/// </summary>
	private int framesUntilSpecialIdle;
	
	public SphereCollider headCollider;
	
	/// <summary>
	/// Bottom to top: the last element is the top bear. It receives taunts and Play1Then2
	/// animations, and it is the first one knocked off.
	/// </summary>
	public List<EnemyExtraBikeBear> bearStack = new List<EnemyExtraBikeBear>();
	public AudioSource idleSoundSource;
	
	public ParticleHelper[] sleepParticles;

	/// <summary>
	/// Caches transforms and child components and points every child EnemyCollider back at this
	/// enemy. It then calls DeActivate, so a pooled object stays hidden, without collision and
	/// kinematic until Spawn.
	/// </summary>
	void Awake () {
		instance = this;
		myTransform = gameObject.transform;
		origRot = myTransform.localRotation;
		myEnemyCharacter = GetComponentInChildren<EnemyCharacter>();
		myEnemyVehicle = GetComponentInChildren<EnemyVehicle>();
		engineSounds = GetComponent<EngineSounds>();

		foreach(EnemyCollider c in GetComponentsInChildren<EnemyCollider>()){
			c.enemyObject = this;
		}

		allChildRenderers = GetComponentsInChildren<Renderer>();
		allChildColliders = GetComponentsInChildren<Collider>();
		allChildRigidbodies = GetComponentsInChildren<Rigidbody>();
		DeActivate();
	}
	
	/// <summary>
	/// Static marker that Spawn advances from 0 to 11 as it passes each stage; all enemies share
	/// it, so it shows how far the most recent Spawn call got.
	/// </summary>
	public static int enemySpawnProg = 0;

	/// <summary>
	/// Stops LateUpdate movement, hides renderers, disables colliders and makes rigidbodies
	/// kinematic. Only the renderers are null-checked.
	/// </summary>
	public void DeActivate()
	{
		running = false;
		isActive = false;
		
		foreach(Renderer r in allChildRenderers){
			if(r)r.enabled = false;
		}
		foreach(Collider c in allChildColliders){
			c.enabled = false;
		}
		foreach(Rigidbody rb in allChildRigidbodies){
			rb.isKinematic = true;
		}
	}
	
	/// <summary>
	/// Runs once per object lifetime, not per spawn, so the health bar HUD and the pause
	/// registration persist across pool reuse.
	/// </summary>
	private void Start()
	{
		//Add healthbar to main enemy character
		if (useHealthBar) {
			var unitHUD = gameObject.AddComponent<AddUnitHUD>();
			unitHUD.Init(healthbarPrefab, true);
		}
		
		//register sound source with sound manager so we can kill bear sounds on level complete
		SoundManager.instance.RegisterSourceForPause(audio);
	}
	
	//meant to be used only when leaving a level to destroy all child references
	public void SafeDestroy()
	{
		//stop all of our coroutines to prevent us from accessing deleted references
		StopAllCoroutines();

		// Coroutines and pending Invokes on the vehicle, character and exploder are stopped too,
		// so none of them runs after Destroy removes this hierarchy.
		myEnemyVehicle.StopAllCoroutines();
		myEnemyVehicle.CancelInvoke();
		myEnemyCharacter.StopAllCoroutines();
		myEnemyCharacter.CancelInvoke();
		if(myEnemyVehicle.modelExploder != null){
			myEnemyVehicle.modelExploder.StopAllCoroutines();
		}
		//remove the mtasurial aswell
		Truck.instance.GetComponent<TurningManager>().RemoveBendyMat(myEnemyCharacter.partRenderer.material);
		
		// Matches the RegisterSourceForPause call in Start before the object is destroyed.
		SoundManager.instance.UnRegisterSourceForPause(audio);
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Reactivates a pooled enemy at loc and resets everything from its last life: visibility,
	/// physics, outfit and animations, height, health, speed, phase flags, facing and an optional
	/// bear stack. The two try blocks catch any exception from character or vehicle setup and from
	/// stack building, and only report it when enabledNullRefLogging is 1, so the rest of Spawn
	/// still runs.
	/// </summary>
	public void Spawn(Vector3 loc, EnemyManager.SpawnLocInfo spawnInfo, bool forceNoStack = false, bool playEngineSounds = true)
	{
		// The requested height is kept so that an enemy lifted by the terrain spawn height can
		// sink back down to it in LateUpdate.
		targetPosY = loc.y;
		enemySpawnProg = 0;
		playedJumpSound = false;
		
		if(shadowMap != null) shadowMap.enabled = true;

		isActive = true;
		foreach(Renderer r in allChildRenderers){
			if(r)r.enabled = true;
		}
		enemySpawnProg = 1;
		
		foreach(Collider c in allChildColliders){
			c.enabled = true;
		}
		foreach(Rigidbody rb in allChildRigidbodies){
			rb.isKinematic = false;
		}
		mySpawnInfo = spawnInfo;
		PlaySounds(playEngineSounds);
		
		enemySpawnProg = 2;

		try{
			if(!isCrateBear){
				myEnemyCharacter.PutOnOutfit();
			}
			myEnemyCharacter.OnSpawn();
			myEnemyCharacter.UpdateDamageState(DamageState.HEALTHY);
			AnimUtil.PlayAnimationAtRandomFrame(myEnemyCharacter.anim, RandomUtil.Rnd(anim_run));

			myEnemyCharacter.enemyObject = this;

			myEnemyVehicle.OnSpawn();
			AnimUtil.PlayAnimationAtRandomFrame(myEnemyVehicle.anim, RandomUtil.Rnd(anim_run));
			myEnemyVehicle.enemyObject = this;
		} catch(System.Exception e) {
			if((int)GameParameters.enabledNullRefLogging == 1)
				PushError.instance.PushErrorMessage(e.Message + " /Stack:" + e.StackTrace + "/Data:" + e.Data + "/Source:" + e.Source, false);
		}
		
		enemySpawnProg = 3;
		
		target = Truck.instance.transform;
		myTransform.position = loc;
		
		running = true;
		// On raised terrain, side spawns (startSide not 0) start higher by the current spawn
		// height, and spawnedHigh makes LateUpdate lower them.
		if(RoadTileManager.instance.GetCurrentSpawnHeight() > 0 && spawnInfo.startSide != 0){
			myTransform.position = new Vector3(loc.x, loc.y + RoadTileManager.instance.GetCurrentSpawnHeight(), loc.z);
			spawnedHigh = true;
		}
		
		distanceToExplosion = 0f;
		isDying = false;
		thorZapped = false;
		isSleeping = false;
		
		health = (int)GameParameters.bearStartHealth;
		hitsSoFar = 0;
		
		enemySpawnProg = 4;
		
		//set a precaution here because you can change the game parameters through the dev menu as well
		if((float)GameParameters.maxSpeed < (float)GameParameters.minSpeed){
			GameParameters.maxSpeed = GameParameters.minSpeed;
		}
		
		// Speed is truckSpeed plus a random value between minSpeed and currMaxSpeed. With
		// truckSpeed 10, minSpeed 2, currMaxSpeed 6 and Random.value 0.5, it is 10 + 0.5*4 + 2 =
		// 14.
		speed = (float)GameParameters.truckSpeed + (UnityEngine.Random.value * (EnemyManager.instance.currMaxSpeed - (float)GameParameters.minSpeed) + (float)GameParameters.minSpeed);
		origSpeed = speed;
		
		// Crate bears skip the random roll and drive at truckSpeed + minSpeed, and their crate is
		// scaled to two thirds.
		if(isCrateBear){
			speed = (float)GameParameters.truckSpeed + (float)GameParameters.minSpeed;
			myEnemyVehicle.crateAccessory.transform.localScale = Vector3.one * (2/3f);
		}else{
			myEnemyCharacter.myTransform.localScale = Vector3.one;
		}
		
		enemySpawnProg = 5;
		
		isJumping = false;
		reachedTruck = false;
		jumpComplete = false;
		isHoldingPattern = false;
		isOnFinalApproach = false;
		isSwervingOffRoad = false;
		isZapped = false;
		isZappedToDeath = false;
		turnFinished = false;
		didCriticalDamage = false;
		myEnemyCharacter.isBurning = false;
		attacksMade = 0;
		invulnerableHits = 0;
		
		isCarryingCrate = isCrateBear;
		
		// The first AttackTruck call waits until the enemy has been locked to the truck for
		// waitBeforeAttack (1.6 s).
		damageFrequencyCurr = waitBeforeAttack;
		
		timeCloseToTruck = 0f;
		
		finishedSpawning = true;
		
		enemySpawnProg = 6;
		
		// The tire squeal starts 0.5 s after spawn on the character's audio source.
		SoundManager.instance.PlaySoundFromResourcesDelayed(sound_tires, enemyCharacterSounds, 0.5f, true, 1.0f, true);
		
		// The random offset widens this enemy's turn band by up to 1 unit, so side spawns do not
		// all turn at the same z.
		startTurnAtOffset = UnityEngine.Random.value;
		useZTarget = mySpawnInfo.targetZ;
		
		// Front spawns start at yaw 90 (forward = +x) and count as already turned. Side spawns
		// face +z when z < 0 and -z otherwise, so they always drive toward the road centre first.
		if(spawnInfo.startSide == 0){
			myTransform.localEulerAngles = new Vector3(0f, 90f, 0f);
			alreadyRotatedToTruck = true;
		}else{
			if(myTransform.position.z < 0){
				myTransform.localEulerAngles = new Vector3(0f, 0f, 0f);
			}else{
				myTransform.localEulerAngles = new Vector3(0f, 180f, 0f);
			}
			alreadyRotatedToTruck = false;
		}
		
		enemySpawnProg = 7;
		
		// The first special-idle attempt comes 100 to 199 frames after spawn.
		framesUntilSpecialIdle = UnityEngine.Random.Range(100, 200);
		
		// A 10% chance to play the enter animation 0.7 s after spawn, then go back to running.
		if(UnityEngine.Random.value < 0.1f){
			StartCoroutine(Play1Then2(anim_enter, anim_run, 0.7f));
		}
				
		enemySpawnProg = 8;
		
		try {
			// The stack is rolled only for non-crate bears without forceNoStack. The count runs
			// from 1 to maxBearsInStack inclusive because the int Random.Range excludes its top.
			// Each bear sits on the current top, or on the character for the first one, and a null
			// from HatPool is skipped, so fewer bears than rolled can be added.
			if(UnityEngine.Random.value < GameParameters.chanceOfBearStack && !isCarryingCrate && !forceNoStack){
				int numToAdd = UnityEngine.Random.Range(1, (int)GameParameters.maxBearsInStack+1);
				for(int i = 0; i < numToAdd; i++){
					EnemyExtraBikeBear useBear = HatPool.instance.GetExtraBear();
					if(useBear != null){
						if(bearStack.Count > 0){
							useBear.Activate(bearStack[bearStack.Count -1]);
						}else{
							useBear.Activate(myEnemyCharacter);
						}
						bearStack.Add(useBear);
						AnimUtil.PlayAnimationAtRandomFrame(useBear.anim, RandomUtil.Rnd(anim_run));
					}
				}
			}
		} catch(System.Exception e) {
			if((int)GameParameters.enabledNullRefLogging == 1)
				PushError.instance.PushErrorMessage(e.Message + " /Stack:" + e.StackTrace + "/Data:" + e.Data + "/Source:" + e.Source, false);
		}
		enemySpawnProg = 9;
		
		// Crate bears get no hats; stacked bears take theirs from the pool before the main
		// character does.
		if(!isCarryingCrate){
			if(bearStack.Count > 0){
				foreach(EnemyExtraBikeBear bear in bearStack){
					bear.GrabHatFromPool();
				}
			}
			enemySpawnProg = 10;
			myEnemyCharacter.GrabHatFromPool();
			enemySpawnProg = 11;
		}
	}
	
	//usually called on spawn. might also play sounds if the normal vehicle has been knocked off
	public void PlaySounds(bool playEngineSounds = true){
		// Nothing plays when playEngineSounds is false or sound is disabled. Otherwise an
		// EngineSounds component takes priority over the plain audio source.
		if(playEngineSounds && SoundManager.instance.SoundEnabled()){
			if(engineSounds != null){
				engineSounds.Activate();
			}else{
				audio.Play();
			}
		}
	}
	
	/// <summary>
	/// Stops the same source PlaySounds would have used, without checking whether sound is enabled.
	/// </summary>
	public void StopSounds(){
		if(engineSounds != null){
			engineSounds.Deactivate();
		}else{
			audio.Stop();
		}
	}
	
	//anim playing, movement happens here
	void LateUpdate () {
		// All movement and phase logic runs only while running; the fall-out check at the bottom
		// runs either way.
		if(running){
			
			// Positive while the enemy is behind the truck in x; the taunt, catch-up, jump and
			// holding thresholds below all compare against it.
			xDistToTruck = target.position.x - myTransform.position.x;
			
			
			// Post-decrement, so the attempt fires on the frame the old value is already below 0.
			// A taunt needs the run animation to be playing and a distance of 9 to 24 behind the
			// truck. A taunt resets the counter to 200 to 299 frames, and a failed attempt retries
			// in 75 to 149.
			if(framesUntilSpecialIdle-- < 0 && !isDying && !isJumping && !reachedTruck && !isSwervingOffRoad){
				framesUntilSpecialIdle = UnityEngine.Random.Range(200, 300);
				
				bool playingRunAnim = false;
				foreach(string runAnim in anim_run){
					if(myEnemyCharacter.anim != null && myEnemyCharacter.anim.IsPlaying(runAnim)){
						playingRunAnim = true;
					}
				}
				
				// BlockTaunts makes the manager refuse other enemies' taunts; stacked enemies use
				// the shorter stack taunt list on the top bear.
				if(playingRunAnim && xDistToTruck < 24 && xDistToTruck > 9 && EnemyManager.instance.CanPlayTaunt()){
					EnemyManager.instance.BlockTaunts();
					if(bearStack.Count > 0){
						StartCoroutine(Play1Then2(anim_bearStackTaunt, anim_run));
					}else{
						StartCoroutine(Play1Then2(anim_specialIdle, anim_run));
					}
					// Watches the taunt and stops idleSoundSource as soon as no special idle is
					// playing any more.
					StartCoroutine(CheckForIdleInterrupt());
				}else{
					framesUntilSpecialIdle = UnityEngine.Random.Range(75, 150);
				}
			}
			
			
			// The diffusion target is refreshed only every diffusionCheckEveryFrames (3) frames
			// and stops once the enemy is dying, on the truck or on final approach; the counter
			// still increases every frame.
			if(framesSinceDiffusionCheck >= diffusionCheckEveryFrames && !isDying && !reachedTruck && !isOnFinalApproach){
				currentDiffusionTarget = CollabDiffusion.instance.UpdatePursuingAgent(gameObject, offsetsToBlock);
				framesSinceDiffusionCheck = 0;
			}
			framesSinceDiffusionCheck++;
			
			// Sinks along -up at 60% of speed. An overshoot snaps to 0.01 below targetPosY, so the
			// y > targetPosY test fails from then on.
			if(spawnedHigh){
				if(myTransform.position.y > targetPosY){
					myTransform.position += -myTransform.up * speed * 0.6f * Time.deltaTime;
					if(myTransform.position.y < targetPosY){
						myTransform.position = new Vector3(myTransform.position.x, targetPosY - 0.01f, myTransform.position.z);
					}
				}
			}
			
			// Until it turns, a side spawn drives forward at 80% speed while outside the open band
			// ±(startTurnToTruckAt + offset). Inside it, a tween to yaw 90 starts once, and
			// CompleteTurn flags when it is done. With offset 0.4 the band is -9.4 < z < 9.4, so z
			// -12 keeps driving and z -9 turns.
			if(!(myTransform.position.z > 0-startTurnToTruckAt - startTurnAtOffset && myTransform.position.z < startTurnToTruckAt + startTurnAtOffset) && !alreadyRotatedToTruck){
				myTransform.position += myTransform.forward * speed * 0.8f * Time.deltaTime;
			}else{
				if(!alreadyRotatedToTruck){
					myTransform.localEularAnglesTo(durationTurnToTruck, new Vector3(0f, 90f, 0f));
					StartCoroutine(CompleteTurn());
					alreadyRotatedToTruck = true;
				}
			}
			
			// Catch-up: more than 50 behind, the enemy runs at double origSpeed. Closer in, any
			// excess above origSpeed + 0.5 drains at 20/s under 45, 30/s under 28 and 50/s under
			// 20.
			if(!isSleeping && !isDying){
				if(xDistToTruck > 50){
					speed = origSpeed * 2;
				}else if(xDistToTruck < 20 && speed > origSpeed + 0.5f){
					speed -= Time.deltaTime * 50;
				}else if(xDistToTruck < 28 && speed > origSpeed + 0.5f){
					speed -= Time.deltaTime * 30;
				}else if(xDistToTruck < 45 && speed > origSpeed + 0.5f){
					speed -= Time.deltaTime * 20;
				}
				
				// While not sleeping or dying, speed is never left below origSpeed at the end of
				// this block, whatever lowered it.
				if(speed < origSpeed){ speed = origSpeed; }
			}
			
			// The jump starts only once per life (jumpComplete), and never while the truck's death
			// plays, when dying, when swerving off the road or when carrying a crate. Speed is
			// matched to the truck, and the stack is knocked off with type None, so no mission
			// credit is given.
			if(xDistToTruck <= howCloseBeforeJump && !isJumping && !jumpComplete && !Truck.instance.playingDeath && !isDying && !isSwervingOffRoad && !isCarryingCrate){
				speed = (float)GameParameters.truckSpeed;
				isJumping = true;
				StartCoroutine("JumpOnTruck");
				LoseBearStack(GrenadeManager.GrenadeType.None);
			}
																	
			// The frame after JumpOnTruck sets jumpComplete, the enemy switches to reachedTruck
			// once and disables the character colliders; Kill turns them back on.
			if(!reachedTruck && jumpComplete && !isDying){
				isOnFinalApproach = false;
				isHoldingPattern = false;	
				reachedTruck = true;

				foreach(Collider c in myEnemyCharacter.myColliders){
					c.enabled = false;
				}
			}else if(!reachedTruck && !isHoldingPattern && !isOnFinalApproach && !isCarryingCrate && !EnemyManager.instance.IsTruckZAvailable() && xDistToTruck <= holdingPatternAt){
				isHoldingPattern = true;
				holdingPatternX = myTransform.position.x - target.position.x;
			}else if(!isDying && !reachedTruck && !isHoldingPattern && !isOnFinalApproach && !isCarryingCrate && EnemyManager.instance.IsTruckZAvailable() && xDistToTruck <= holdingPatternAt && alreadyRotatedToTruck){
				truckZ = EnemyManager.instance.GetAvailableTruckZ(this);

				isOnFinalApproach = true;
				CollabDiffusion.instance.RemovePursuingAgent(gameObject);
			}else{
				// Crate bears never hold or claim a slot. Near the truck they steer to z -4 or +4
				// on their own side and drive at truckSpeed + 1.5*maxSpeed. The early return skips
				// the truck-lock and fall-out checks for this frame.
				if(isCarryingCrate && xDistToTruck <= holdingPatternAt){
					if(myTransform.position.z <= 0.0f){
						currentDiffusionTarget.z = -4f;
					}else{
						currentDiffusionTarget.z = 4f;
					}
					
					speed = (float)GameParameters.truckSpeed + ((float)GameParameters.maxSpeed * 1.5f);
					DiffuseMyZ();
					AdvanceTowardsTruck();
					return;
				}

				// An enemy that has turned and is not already avoiding gets a 0.3 s avoid toward z
				// 0 whenever it is more than 5 from the centre.
				if(turnFinished && !isAvoiding && !isSwervingOffRoad){
					if(Mathf.Abs(myTransform.position.z) > 5.0f){
						if(myTransform.position.z < 0){
							DoBriefAvoid(0f);
						}else{
							DoBriefAvoid(0f);
						}
					}
				}
			}
			
			// Order matters here: the on-truck lock takes precedence over the menu pause, the hold
			// and normal movement.
			if(reachedTruck && !isDying){
				myTransform.position = new Vector3(target.position.x + lockToTruckXOffset, lockToTruckY, myTransform.position.z);
				timeCloseToTruck += Time.deltaTime;
				
				// timeCloseToTruck only grows after the threshold is passed, so AttackTruck is
				// then called on every later frame while the enemy is not zapped.
				if(timeCloseToTruck > damageFrequencyCurr && !isZapped){
					AttackTruck();
				}
								
			}else if(EnemyManager.instance.pauseBearMovement && menuXPosOffset > 0){
				myTransform.position = new Vector3(target.position.x - menuXPosOffset, myTransform.position.y, myTransform.position.z);
			}else if(isHoldingPattern && !isDying){
				myTransform.position = new Vector3(target.position.x + holdingPatternX, myTransform.position.y, myTransform.position.z);
				DiffuseMyZ();
				
				if(!isDying && EnemyManager.instance.IsTruckZAvailable()){
					truckZ = EnemyManager.instance.GetAvailableTruckZ(this);
					isOnFinalApproach = true;
					isHoldingPattern = false;
					CollabDiffusion.instance.RemovePursuingAgent(gameObject);
				}
				
			}else{
				if(Truck.instance.playingDeath){
					speed = (float)GameParameters.truckSpeed;
				}
				
				// On final approach speed is capped above truckSpeed at maxBearSpeed, or at
				// maxBearSpeedShitty when UtilScript.isShittyDevice() is true.
				if(isOnFinalApproach){
					if(UtilScript.isShittyDevice() && speed > (float)GameParameters.truckSpeed + (float)GameParameters.maxBearSpeedShitty){
						speed = (float)GameParameters.truckSpeed + (float)GameParameters.maxBearSpeedShitty;
					}else if(speed > (float)GameParameters.truckSpeed + (float)GameParameters.maxBearSpeed){
						speed = (float)GameParameters.truckSpeed + (float)GameParameters.maxBearSpeed;
					}
				}

				AdvanceTowardsTruck();
			}
		}//end running check
		
		// Anything that falls below y -10 after spawning goes straight back to the pool without a
		// death sequence.
		if(myTransform.position.y < -10f && finishedSpawning){
			KillImmediately();
		}
	}
	
	/// <summary>
	/// The height the enemy settles at after a raised spawn.
	/// </summary>
	private float targetPosY = 0f;
	
	float startTurnAtOffset = 0f;
	
	private bool spawnedHigh = false;
	private bool alreadyRotatedToTruck = false;
	
	/// <summary>
	/// Vector3.zero means there is no target, and DiffuseMyZ then holds the current z.
	/// </summary>
	public Vector3 currentDiffusionTarget = Vector3.zero;
	public Vector3 lastDiffusionTarget;
	
	//avoidance code
	private int framesSinceDiffusionCheck = 0;
	
		
	/// <summary>
	/// Stays 0 until CompleteTurn sets it 1 s after the turn finishes; the menu-pause branch
	/// ignores it until then.
	/// </summary>
	private float menuXPosOffset = 0f;
	[HideInInspector]
	public float xDistToTruck;
	
	
	/// <summary>
	/// Flags the turn as done after the tween's duration, then a second later captures the x gap
	/// used while bear movement is paused.
	/// </summary>
	private IEnumerator CompleteTurn(){
		yield return new WaitForSeconds(durationTurnToTruck);
		turnFinished = true;
		yield return new WaitForSeconds(1f);
		menuXPosOffset = target.position.x - myTransform.position.x;
	}
	
	/// <summary>
	/// Lets outside code ask whether the vehicle is driving freely, as opposed to dying, holding,
	/// on the truck or paused.
	/// </summary>
	public bool IsVehicleMoving(){
		return !isDying && !isHoldingPattern && !reachedTruck && !EnemyManager.instance.pauseBearMovement;
	}
	
	bool isAvoiding = false;
	private Vector3 avoidVector;
	
	/// <summary>
	/// Sets the avoid target 1 unit of z away from the other object. Its x is the x of the
	/// normalized separation, which AdvanceTowardsTruck uses to speed up (ahead, &gt; 0) or slow
	/// down (behind, &lt; 0). The side-hit animation is gated by state, but the avoid itself always
	/// starts.
	/// </summary>
	public void CheckForCollisions(Transform otherObj){
		Vector3 collisionVector = myTransform.position - otherObj.position;
		
		if(collisionVector.z < 0){
			avoidVector.z = myTransform.position.z - 1;
		}else{
			avoidVector.z = myTransform.position.z + 1;
		}
		avoidVector.x = collisionVector.normalized.x;

		if(!isDying && !isOnFinalApproach && !reachedTruck && !isJumping && !isSwervingOffRoad){
			// Being pushed toward +z plays hitFromLeft; being pushed toward -z plays hitFromRight.
			if(avoidVector.z > myTransform.position.z){
				StartCoroutine(Play1Then2(anim_hitFromLeft, anim_run));
			}else{
				StartCoroutine(Play1Then2(anim_hitFromRight, anim_run));
			}
		}
		DoBriefAvoid(avoidVector.z);
	}
	
	/// <summary>
	/// Every call schedules its own 0.3 s reset, so the first reset to fire clears isAvoiding even
	/// if another avoid started in between.
	/// </summary>
	private void DoBriefAvoid(float z){
		avoidVector.z = z;
		isAvoiding = true;
		StartCoroutine(CancelSwerveToAvoid(0.3f));
	}
	
	private IEnumerator CancelSwerveToAvoid(float wait = 0.3f){
		yield return new WaitForSeconds(wait);
		isAvoiding = false;
	}
	
	bool isStrafing = false;
	private IEnumerator DoStrafing(){
		yield break;
	}
	
	/// <summary>
	/// Picks the z to steer toward, where later rules override earlier ones: current z, then the
	/// diffusion target, then the truck slot, then the avoid target. The step is a per-frame lerp
	/// of deltaTime*zSpeed: at 60 fps, 0.6 closes 1% of the gap each frame and 8 closes about 13%.
	/// </summary>
	private void DiffuseMyZ(){
		useZTarget = myTransform.position.z;
		zSpeed = 0.6f;
		
		if(currentDiffusionTarget != Vector3.zero){
			useZTarget = currentDiffusionTarget.z;
		}
		
		if(reachedTruck || isOnFinalApproach){
			useZTarget = truckZ;
		}
		
		if(isAvoiding){
			useZTarget = avoidVector.z;
			zSpeed = 8.0f;
		}

		
		Vector3 newPos = myTransform.position;
		newPos.z = Mathf.Lerp(myTransform.position.z, useZTarget, Time.deltaTime * zSpeed);
		myTransform.position = newPos;
		
		// Within 5 of the truck in x, the face looks Left when z < -1 and Right when z > 1, and
		// otherwise returns to Default.
		if(framesSinceEyeCheck > framesBetweenEyeCheck){
			float wrenchEyeXDist = Truck.instance.transform.position.x - myTransform.position.x;
			if(myTransform.position.z < -1 && wrenchEyeXDist < 5){
				myEnemyCharacter.UpdateFaceAndStay(EnemyCharacter.FaceExpression.Left);
			}else if(myTransform.position.z > 1 && wrenchEyeXDist < 5){
				myEnemyCharacter.UpdateFaceAndStay(EnemyCharacter.FaceExpression.Right);
			}else{
				myEnemyCharacter.UpdateFaceAndStay(EnemyCharacter.FaceExpression.Default);
			}
			framesSinceEyeCheck = 0;
		}
		
		framesSinceEyeCheck++;
	}
	
	private int framesSinceEyeCheck = 0;
	
	float useSpeed;
	
	/// <summary>
	/// Moves along the flattened forward vector with its z part scaled by 0.8, then lets DiffuseMyZ
	/// handle z. Avoiding an obstacle changes speed to 1.2x when ahead of it and 0.7x when behind
	/// it.
	/// </summary>
	private void AdvanceTowardsTruck(){
		Vector3 moveDir = myTransform.forward;

		//if you move straight towards the truck, you'll clip at a weird diagonal
		moveDir.y = 0;
		moveDir.z *= 0.8f;

		useSpeed = speed;
		
		if(isAvoiding){
			if(avoidVector.x > 0){		//speed up if away
				useSpeed = speed * 1.2f;
			}else if(avoidVector.x < 0){
				useSpeed = speed * 0.7f;
			}
		}
		
		myTransform.position += (moveDir * useSpeed * Time.deltaTime);
		DiffuseMyZ();
	}
	
	/// <summary>
	/// A bare removal: the stack drops without mission credit and the enemy leaves the wave and
	/// returns to the pool, with no coins, death animation or kill count.
	/// </summary>
	public void KillImmediately()
	{
		LoseBearStack(GrenadeManager.GrenadeType.None);
		
		running = false;

		RemoveEnemyFromWave();
		EnemyManager.instance.PutBackInPool(this);

		if(sleepParticles != null && sleepParticles.Length > 0)
		{
			foreach (var part in sleepParticles) {
				part.Deactivate();
			}
		}
	}
	
	private bool playedJumpSound = false;
	
	/// <summary>
	/// Passes the negated truck slot z to the character's jump and plays the jump sound at most
	/// once per life. The attack pause shrinks as waves grow: wave count 4 gives 0.6*sqrt(1/4) =
	/// 0.3 s, and a count below 1 is treated as 1, giving 0.6 s.
	/// </summary>
	private IEnumerator JumpOnTruck() {
		StopFirescreams();
		myEnemyCharacter.OnJump(-truckZ);
		myEnemyVehicle.OnJump();
		shadowMap.enabled = false;
		float dur = AnimUtil.PlayAnimation(myEnemyCharacter.anim, anim_jump, true);
		if(!playedJumpSound && !reachedTruck){
			playedJumpSound = true;
				SoundManager.instance.PlaySoundFromResources(RandomUtil.Rnd(sound_jump), enemyCharacterSounds);
		}

		yield return new WaitForSeconds(dur);
		jumpComplete = true;
		if(!isDying){
			// The attack animation only starts if the enemy did not die during the jump.
			float w = waitBeforeAttackAnim*Mathf.Sqrt(1f/(EnemyManager.instance.CurrWaveCount < 1 ? 1 : EnemyManager.instance.CurrWaveCount));
			yield return new WaitForSeconds(w);
			AnimUtil.PlayAnimation(myEnemyCharacter.anim, anim_attack, true);
		}
	}
	
	private void AttackTruck()
	{
		if(EnemyManager.instance.pauseBearMovement){
			return;
		}
	}
	
	/// <summary>
	/// Zapped enemies do nothing. Once any bear has been malleted, each attack deals damageAmount/3
	/// truncated, for example 10 gives 3. Before that, each attack only shows a TAP popup.
	/// </summary>
	public void AttackFromAnimEvent(){
		if(!thorZapped){
			SoundManager.instance.PlaySoundFromResources(sound_attack, true);
		
			if(EnemyManager.instance.hasMalletedBear){
				attacksMade++;
				Truck.instance.TakeDamage((int)((int)GameParameters.damageAmount / 3f));
			}else{
				//Popup a little tap me
				Hud.instance.ShowTapMePopup(myEnemyCharacter.bearHeadLocater.position, "TAP!");
				// The check comes before the increment, so the 16th harmless attack from this
				// enemy sets hasMalletedBear, and from the 17th on the attacks do damage.
				if(invulnerableHits >= 15){
					EnemyManager.instance.hasMalletedBear = true;
				}
				invulnerableHits++;
			}
		}
	}
	
	/// <summary>
	/// Stores the HUD object and finds its slider; healthBar stays null until this runs, and the
	/// damage and cleanup code check for that.
	/// </summary>
	public void SetUnitHUD(GameObject unitHUD)
	{
		myUnitHUD = unitHUD;
		healthBar = myUnitHUD.GetComponentInChildren<UISlider>();
	}
	
	/// <summary>
	/// Returns the remaining health, or 0 straight away if the enemy is already dying. There is a
	/// 50% chance of dropping the hat on every hit. A kill by mallet also sets hasMalletedBear,
	/// which makes truck attacks start doing damage.
	/// </summary>
	public int ApplySimpleDamage(GrenadeManager.GrenadeType type, int dmg, bool fromMallet = false, int coinsAwarded = 1, bool fromNuke = false){
		if(isDying){ return 0; }
		if(Random.value < 0.5f){
			myEnemyCharacter.DropHat();
		}
		int retVal = ApplySimpleDamageNoDeath(type, dmg, coinsAwarded);

		if(retVal <= 0){
			if(fromMallet){
				AnimUtil.StopAnimations(myEnemyCharacter.anim);
				MissionManager.Singleton.BroadcastMessage("OnDestroyedWith", GrenadeManager.GrenadeType.Mallet, SendMessageOptions.DontRequireReceiver);
	
				if(!EnemyManager.instance.hasMalletedBear){
					AnimUtil.StopAnimations(myEnemyCharacter.anim);
					EnemyManager.instance.hasMalletedBear = true;
				}
			}
			PlayDeathSequence(type, false, fromNuke);
		}else{
			// A survivor on the truck only changes its face for 1 s; one still driving plays the
			// wrench hit after 0 to 0.2 s unless it is busy jumping, dying or swerving.
			if (reachedTruck) {
				myEnemyCharacter.UpdateFaceAndRevert(EnemyCharacter.FaceExpression.Hit, 1f);
			}else if(!isJumping && !isDying && !isSwervingOffRoad){
				StartCoroutine(Play1Then2(anim_wrenchHit, anim_run, Random.Range(0f, 0.2f)));
			}
		}
		return retVal;
	}
				
	/// <summary>
	/// Pops the crate straight away and knocks off the top stacked bear unless the character is
	/// burning. Coins and the hurt sound only come when the enemy survives the hit.
	/// </summary>
	public int ApplySimpleDamageNoDeath(GrenadeManager.GrenadeType type, int dmg, int coinsAwarded = 1){
		if(isCarryingCrate){
			myEnemyVehicle.enemyCrate.BlowUpCrateDelayed(0f);
		}

		if(!myEnemyCharacter.isBurning){
			LoseTopBear(type);
		}

		health -= dmg;
		
		if(health <= 0){					
			health = 0;
			myEnemyCharacter.UntriggerColliders();
		}else{
			CoinManager.instance.DropCoinHelper(coinSpawn.position, coinsAwarded, CoinManager.DropStyle.Script, 0.5f);
			if(!myEnemyCharacter.isBurning)
				SoundManager.instance.PlaySoundFromResources(sound_hurt, enemyCharacterSounds);
		}
		// The slider shows health over start health, for example 12 / 20 = 0.6.
		if(healthBar){
			healthBar.sliderValue = (float)health / (int)GameParameters.bearStartHealth;
		}
		return health;
	}
	
	public void PlayHitSound(){
		if(!myEnemyCharacter.isBurning){
			SoundManager.instance.PlaySoundFromResources(sound_hurt, enemyCharacterSounds);
		}
	}
	
	/// <summary>
	/// On the truck, only nukes have an effect: 100 damage and 4 coins. On the road, the horizontal
	/// distance minus 0.6 is divided by the radius, and that fraction picks a band: explode
	/// outright, swerve with damage, or swerve and live. For example, radius 10 and distance 3.6
	/// give 0.3, and a negative fraction counts as inside the blast.
	/// </summary>
	public void ApplyDamageFromExplosion(Grenade.ExplosionInfo explosionInfo)
	{
		if(isDying){ return; }

		if(reachedTruck){
			if(explosionInfo.grenadeType == GrenadeManager.GrenadeType.Nuke || explosionInfo.grenadeType == GrenadeManager.GrenadeType.BossNuke){
				MissionManager.Singleton.BroadcastMessage("OnDestroyedWith", GrenadeManager.GrenadeType.Nuke, SendMessageOptions.DontRequireReceiver);
				ApplySimpleDamage(explosionInfo.grenadeType, 100, false, 4, false);
			}
			return;
		}

		distanceToExplosion = Vector3.Distance(new Vector3(explosionInfo.x, myTransform.position.y, explosionInfo.z), myTransform.position) - 0.6f;
		float percentOfRadius = distanceToExplosion / explosionInfo.radius;
			
		// Crate carriers explode outright even in the swerve-die band plus 0.1.
		if(percentOfRadius <= explosionInfo.radiusPercentExplode || (percentOfRadius <= explosionInfo.radiusPercentSwerveDie+0.1f && isCarryingCrate)){
			MissionManager.Singleton.BroadcastMessage("OnDestroyedWith", explosionInfo.grenadeType, SendMessageOptions.DontRequireReceiver);
			myEnemyCharacter.UpdateDamageState(DamageState.TOAST);
			CharBearStack();
			AwardRandomCoins(explosionInfo.grenadeType == GrenadeManager.GrenadeType.Nuke || explosionInfo.grenadeType == GrenadeManager.GrenadeType.BossNuke);
			running = false;
			bool playExplodeSound = true;
			
			if(isJumping){
				myEnemyCharacter.StopJump();
			}

			if(playExplodeSound){
				Vector2 explosionPos2d = new Vector2(myTransform.position.x - explosionInfo.x, myTransform.position.z - explosionInfo.z);
				float distToTruck = Vector3.Distance(myTransform.position, Truck.instance.transform.position);
				myEnemyCharacter.ApplyExplosion(explosionPos2d, distToTruck < minDistForFlyover);
				myEnemyVehicle.ApplyExplosion(explosionPos2d, distToTruck < minDistForFlyover);
			}
			Kill(explosionInfo.grenadeType, playExplodeSound);
		}else if(percentOfRadius <= explosionInfo.radiusPercentSwerveDie){
			myEnemyCharacter.UpdateDamageState(DamageState.TOAST);
			CharBearStack();
			int retVal = ApplySimpleDamageNoDeath(explosionInfo.grenadeType, (int)(explosionInfo.power * GameParameters.percentDmgChar), 1);

			if(retVal <= 0){
				MissionManager.Singleton.BroadcastMessage("OnDestroyedWith", explosionInfo.grenadeType, SendMessageOptions.DontRequireReceiver);
				SwerveAndDie(explosionInfo.grenadeType);
			}else{
				SwerveAndLive(explosionInfo.grenadeType);
			}

		}else if(percentOfRadius <= explosionInfo.radiusPercentCharLive){
			myEnemyCharacter.UpdateDamageState(DamageState.TOAST);
			CharBearStack();
			SwerveAndLive(explosionInfo.grenadeType);
		}else{
			myEnemyCharacter.UpdateDamageState(DamageState.TOAST);
			CharBearStack();
			SwerveAndLive(explosionInfo.grenadeType);
		}
	}
	
	/// <summary>
	/// Crate status is only dropped while the enemy is still beyond holdingPatternAt; speed goes up
	/// by 1.5 either way.
	/// </summary>
	public void LostCrate(){
		float xDistToTruck = target.position.x - myTransform.position.x;
		if(xDistToTruck > holdingPatternAt){
			isCarryingCrate = false;
		}
		speed += 1.5f;
	}

	/// <summary>
	/// Returns the enemy to the pool with no death handling and without releasing its truck slot or
	/// diffusion agent.
	/// </summary>
	public void CollectEnemy(){
		running = false;
		EnemyManager.instance.PutBackInPool(this);
	}
	
	/// <summary>
	/// Any attached crate is blown up. Stacked enemies use the no-hit-animation path, and jumping
	/// or dying enemies get only the crate pop. The routine waits for the hit animation's length
	/// before the run animations return.
	/// </summary>
	public void SwerveAndLive(GrenadeManager.GrenadeType type, bool alsoSlowDown = false){
		if(myEnemyVehicle.crateAccessory != null){
			myEnemyVehicle.crateAccessory.GetComponent<EnemyCrate>().BlowUpCrateDelayed(0f);
		}

		if(bearStack.Count > 0){
			SwerveAndLiveNoHitAnim(type, alsoSlowDown);
			return;
		}

		if(isJumping || isDying){ return; }

		SoundManager.instance.PlaySoundFromResources(sound_tires, enemyBikeSounds);
		StartCoroutine(AnimUtil.Anim1ThenAnim2(myEnemyVehicle.anim, anim_swerve, anim_run));
		StartCoroutine(SwerveAndLiveRoutine(alsoSlowDown, AnimUtil.PlayAnimation(myEnemyCharacter.anim, anim_gotHit, true)));
		
		LoseTopBear(type);
	}
	
	//used for multiple bears
	public void SwerveAndLiveNoHitAnim(GrenadeManager.GrenadeType type, bool alsoSlowDown = false){
		if(isJumping || isDying){ return; }
		SoundManager.instance.PlaySoundFromResources(sound_tires, enemyBikeSounds);
		StartCoroutine(AnimUtil.Anim1ThenAnim2(myEnemyVehicle.anim, anim_swerve, anim_run));
		StartCoroutine(SwerveAndLiveRoutine(alsoSlowDown, 0));
		LoseTopBear(type);
	}
	
	/// <summary>
	/// With alsoSlowDown, speed drops to origSpeed - 2 and rises 0.2 twice over 0.2 s. Both paths
	/// end by restoring origSpeed and, if the enemy is still driving normally, the run animations.
	/// </summary>
	private IEnumerator SwerveAndLiveRoutine(bool alsoSlowDown, float wait){
		if(alsoSlowDown){
			
			speed = origSpeed-2;
			for(float i = 0; i < 2.0f; i++){
				speed += 0.2f;
				yield return new WaitForSeconds(0.1f);
			}
			yield return new WaitForSeconds(wait*0.3f);
		}else{
			yield return new WaitForSeconds(wait * GameController.timeScale);
		}

		speed = origSpeed;

		if(!isDying && !reachedTruck && !isJumping && !isSwervingOffRoad){
			AnimUtil.PlayAnimation(myEnemyVehicle.anim, anim_run, true);
			AnimUtil.PlayAnimation(myEnemyCharacter.anim, anim_run, true);
		}
	}
	
	/// <summary>
	/// Snaps to the enemy spawn height and dies right away with coins; the crate pops 2 s later.
	/// </summary>
	public void HaybaleTripDeath(GrenadeManager.GrenadeType grenadeType){
		if(isDying){ return; }

		if(myEnemyVehicle.crateAccessory != null){
			myEnemyVehicle.crateAccessory.GetComponent<EnemyCrate>().BlowUpCrateDelayed(2f);
		}
		SoundManager.instance.PlaySoundFromResources(sound_tires, enemyBikeSounds);

		AnimUtil.PlayAnimation(myEnemyVehicle.anim, anim_swerve, true);
		myTransform.position = new Vector3(myTransform.position.x, EnemyManager.instance.spawnEnemyY, myTransform.position.z);
		MissionManager.Singleton.BroadcastMessage("OnDestroyedWith", grenadeType, SendMessageOptions.DontRequireReceiver);
		PlayDeathSequence(grenadeType, true, true, false);
	}
	
	/// <summary>
	/// The crate pops 2 s later, and the coroutine handles the delay and the final death.
	/// </summary>
	public void SwerveAndDie(GrenadeManager.GrenadeType type, float wait = 0f){
		if (myEnemyVehicle.crateAccessory != null) {
			myEnemyVehicle.crateAccessory.GetComponent<EnemyCrate>().BlowUpCrateDelayed(2f);
		}
		StartCoroutine(SwerveAndDieRoutine(type, wait));
	}
	
	//will only play a sound if the bear is near the edge of the screen
	private IEnumerator SwerveAndDieRoutine(GrenadeManager.GrenadeType type, float wait){
		// Spawning is impossible on this side when the terrain has no spawn origin, is raised by
		// more than 0.1, or only spawns from the other side. In that case the wait ends early once
		// |z| > 5; otherwise the full wait runs.
		bool needToExplodeAtEdge = false;
		TerrainInfo.SpawnOrigin spawnOrigin = RoadTileManager.instance.GetCurrTerrainSpawnOrigin();
		float spawnHeight = RoadTileManager.instance.GetCurrentSpawnHeight();
		
		
		if(spawnOrigin == TerrainInfo.SpawnOrigin.NONE || spawnHeight > 0.1f){
			needToExplodeAtEdge = true;
		}
		if(myTransform.position.z > 0 && spawnOrigin == TerrainInfo.SpawnOrigin.LEFT_ONLY){
			needToExplodeAtEdge = true;
		}
		if(myTransform.position.z <= 0 && spawnOrigin == TerrainInfo.SpawnOrigin.RIGHT_ONLY){
			needToExplodeAtEdge = true;
		}
		
		if(needToExplodeAtEdge){
			float timeToWait = wait;
			while(timeToWait > 0){
				if(Mathf.Abs(myTransform.position.z) > 5.0f){
					break;
				}
				timeToWait -= Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
		}else{
			yield return new WaitForSeconds(wait);
		}

		SoundManager.instance.PlaySoundFromResources(sound_tires, enemyBikeSounds);
		AnimUtil.PlayAnimation(myEnemyVehicle.anim, anim_swerve, true);
		yield return new WaitForSeconds(0.2f);
		// Snaps the enemy to the spawn height before PlayDeathSequence, which then awards coins.
		myTransform.position = new Vector3(myTransform.position.x, EnemyManager.instance.spawnEnemyY, myTransform.position.z);

		PlayDeathSequence(type, false, true, false);
	}

	[HideInInspector]
	public bool isSwervingOffRoad = false;
	
	[HideInInspector]
	public bool swervingOnOil = false;
	
	/// <summary>
	/// Ignored while the enemy is already swerving, on oil or dying. The whole stack is toasted and
	/// flails. Close to or on the truck, the enemy takes 1 damage through ApplySimpleDamage; on the
	/// road it dies after a delay.
	/// </summary>
	public IEnumerator SwerveOnNapalm(bool realNapalm)
	{
		if(isSwervingOffRoad || swervingOnOil || isDying){ yield break; }

		myEnemyCharacter.UpdateDamageState(DamageState.TOAST);
		CharBearStack();
		AnimUtil.PlayAnimationAtRandomFrame(myEnemyCharacter.anim, RandomUtil.Rnd(anim_flail));
		if(bearStack.Count > 0){
			foreach(EnemyExtraBikeBear bearOnStack in bearStack){
				AnimUtil.PlayAnimationAtRandomFrame(bearOnStack.anim, RandomUtil.Rnd(anim_flail));
			}
		}
		
		if(isOnFinalApproach || isJumping || reachedTruck){
			ApplySimpleDamage(realNapalm ? GrenadeManager.GrenadeType.Molotov : GrenadeManager.GrenadeType.OilBarrel, 1, false, 0, false);
			MissionManager.Singleton.BroadcastMessage("OnDestroyedWith", realNapalm ? GrenadeManager.GrenadeType.Molotov : GrenadeManager.GrenadeType.OilBarrel);
		} else {
			if(Random.value < 0.75f){	//a small chance to just slow down not skid
				// Random.Range(5, 9) gives an int from 5 to 8, so speed drops to 50% to 80% before
				// the death that follows up to 2 s later.
				speed *= Random.Range(5, 9) / 10f;
				yield return new WaitForSeconds(Random.value * 2f); //wait before actually dying

				MissionManager.Singleton.BroadcastMessage("OnDestroyedWith", realNapalm ? GrenadeManager.GrenadeType.Molotov : GrenadeManager.GrenadeType.OilBarrel, SendMessageOptions.DontRequireReceiver);

				SwerveAndDie(realNapalm ? GrenadeManager.GrenadeType.Molotov : GrenadeManager.GrenadeType.OilBarrel);
			}else{
				isSwervingOffRoad = true;
				yield return new WaitForSeconds(Random.value * 2f); //wait before actually dying

				// The yaw targets point outward: 65 or 75 degrees when z >= 0 heads toward +z, and
				// 105 or 115 degrees heads toward -z, so the enemy veers off its own road edge.
				if(myTransform.position.z >= 0){
					myTransform.localEularAnglesTo(0.75f, new Vector3(0f, RandomUtil.Rnd(new float[] {65f, 75f}), 0f));
				}else{
					myTransform.localEularAnglesTo(0.75f, new Vector3(0f, RandomUtil.Rnd(new float[] {115f, 105f}), 0f));
				}
				
				float swerveTime = RandomUtil.Rnd(1.4f, 1.7f);
								
				MissionManager.Singleton.BroadcastMessage("OnDestroyedWith", realNapalm ? GrenadeManager.GrenadeType.Molotov : GrenadeManager.GrenadeType.OilBarrel, SendMessageOptions.DontRequireReceiver);
				SwerveAndDie(realNapalm ? GrenadeManager.GrenadeType.Molotov : GrenadeManager.GrenadeType.OilBarrel, swerveTime);

				
				yield return new WaitForSeconds(swerveTime);
				// After the swerve time, a TNT explosion goes off wherever the enemy ended up.
				ExplosionManager.instance.ExplodeOne(myTransform.position, GrenadeManager.GrenadeType.TNT.ToString());
			}
		}
	}
	
	/// <summary>
	/// Dart death. It falls off the bike with 55% chance, never with a stack; otherwise it sleeps
	/// on the bike and any stacked bears flail. Speed is held at truck speed for the length of the
	/// fall-asleep animation (85% of it when falling off).
	/// </summary>
	public IEnumerator SleepAndSwerve(){
		if(isSwervingOffRoad || swervingOnOil || isDying){ yield break; }
		
		bool fallOffBike = (Random.value < 0.55f);
		if(bearStack.Count > 0){
			fallOffBike = false;
		}

		
		isSleeping = true;
		StartCoroutine("PlaySleepingSounds");
		// isDying during the fall asleep makes the damage and death entry points ignore further
		// hits.
		isDying = true;
		isSwervingOffRoad = true;
		
		if(sleepParticles != null && sleepParticles.Length > 0)
		{
			foreach (var part in sleepParticles) {
				part.ActivateAndPlay();
			}
		}

		string fallAsleepAnimation = fallOffBike ? "hit3" : "hit3_2";
		float timeToWait = AnimUtil.PlayAnimation(myEnemyCharacter.anim, fallAsleepAnimation, true, 1f) * GameController.timeScale;

		if(fallOffBike){
			timeToWait *= 0.85f;
		}
		
		float startTime = Time.time;
		while(Time.time < startTime + timeToWait){
			speed = (float)GameParameters.truckSpeed;
			yield return new WaitForEndOfFrame();
		}

		// A falling bear is detached from the enemy at its mesh position, posed and tumbled, and
		// its sleep particles stop.
		if(fallOffBike){
			if(sleepParticles != null && sleepParticles.Length > 0)
			{
				foreach (var part in sleepParticles) {
					part.Deactivate();
				}
			}
			
			LoseBearStack(GrenadeManager.GrenadeType.Darts);
			print(myEnemyCharacter.partRenderer.transform.position);
			AnimUtil.PlayAnimation(myEnemyCharacter.anim, anim_deathPose, false);
			myEnemyCharacter.transform.parent = null;
			myEnemyCharacter.transform.position = myEnemyCharacter.partRenderer.transform.position;
			myEnemyCharacter.transform.rotation = Quaternion.Euler(Vector3.zero);
			myEnemyCharacter.partRenderer.transform.localRotation = Quaternion.Euler(0f, 90f, 90f);
			myEnemyCharacter.ApplyTumble();
		}else{
			AnimUtil.PlayAnimation(myEnemyCharacter.anim, "sleep", true, 1f); //should be looping anyway
			if(bearStack.Count > 0){
				foreach(EnemyExtraBikeBear bearOnStack in bearStack){
					AnimUtil.PlayAnimationAtRandomFrame(bearOnStack.anim, RandomUtil.Rnd(anim_flail));
				}
			}
		}

		if(myTransform.position.z >= 0){
			myTransform.localEularAnglesTo(0.75f, new Vector3(0f, RandomUtil.Rnd(new float[] {65f, 75f}), 0f));
		}else{
			myTransform.localEularAnglesTo(0.75f, new Vector3(0f, RandomUtil.Rnd(new float[] {115f, 105f}), 0f));
		}
		
		float swerveTime = RandomUtil.Rnd(1.4f, 1.7f);
						
		MissionManager.Singleton.BroadcastMessage("OnDestroyedWith", GrenadeManager.GrenadeType.Darts, SendMessageOptions.DontRequireReceiver);
		// Cleared just before SwerveAndDie, because PlayDeathSequence returns immediately while
		// isDying is true.
		isDying = false;
		SwerveAndDie(GrenadeManager.GrenadeType.Darts, swerveTime);

		
		yield return new WaitForSeconds(swerveTime);
		ExplosionManager.instance.ExplodeOne(myTransform.position, GrenadeManager.GrenadeType.TNT.ToString());
	}
	
	/// <summary>
	/// A plunger hit during a jump kills at once. Otherwise the plunger is attached to the face,
	/// and the enemy matches truck speed for 40% of the hit animation and then veers off. After a
	/// further 45% the plunger is released upward, and 15% later comes a flail and a TNT explosion.
	/// </summary>
	public IEnumerator DoPlungerFaceDeath(Transform plungerTransform){
		if(isSwervingOffRoad || swervingOnOil || isDying){ yield break; }
		
		if(isJumping){
			PlayDeathSequence(GrenadeManager.GrenadeType.Plunger, false);
			yield break;
		}
		
		isDying = true;
		isSwervingOffRoad = true;
		LoseBearStack(GrenadeManager.GrenadeType.Plunger);

		plungerTransform.parent = myEnemyCharacter.plungerLocator;
		plungerTransform.localRotation = Quaternion.identity;
		plungerTransform.localPosition = Vector3.zero;
		plungerTransform.rigidbody.isKinematic = true;
		
		float animTime = AnimUtil.PlayAnimation(myEnemyCharacter.anim, "hit4", true, 1f);
		
		float startTime = Time.time;
		while(Time.time < startTime + animTime * 0.4f * GameController.timeScale){
			speed = (float)GameParameters.truckSpeed;
			yield return new WaitForEndOfFrame();
		}

		if(myTransform.position.z >= 0){
			myTransform.localEularAnglesTo(0.75f, new Vector3(0f, RandomUtil.Rnd(new float[] {65f, 75f}), 0f));
		}else{
			myTransform.localEularAnglesTo(0.75f, new Vector3(0f, RandomUtil.Rnd(new float[] {115f, 105f}), 0f));
		}
		
		float swerveTime = RandomUtil.Rnd(1.4f, 1.7f);
		MissionManager.Singleton.BroadcastMessage("OnDestroyedWith", GrenadeManager.GrenadeType.Plunger, SendMessageOptions.DontRequireReceiver);
		// As in SleepAndSwerve, isDying is cleared so the later PlayDeathSequence is not blocked.
		isDying = false;
		SwerveAndDie(GrenadeManager.GrenadeType.Plunger, swerveTime);
		
		startTime = Time.time;
		while(Time.time < startTime + animTime * 0.45f * GameController.timeScale){
			speed = (float)GameParameters.truckSpeed;
			yield return new WaitForEndOfFrame();
		}
		
		plungerTransform.parent = null;
		plungerTransform.rigidbody.isKinematic = false;
		plungerTransform.rigidbody.AddForce(0f, 50f, 0f);
		
		yield return new WaitForSeconds(animTime * 0.15f * GameController.timeScale);
		AnimUtil.PlayAnimation(myEnemyCharacter.anim, anim_flail, true);
		ExplosionManager.instance.ExplodeOne(myTransform.position, GrenadeManager.GrenadeType.TNT.ToString());
	}
	
	/// <summary>
	/// Plays a yawn and then a snore every 0.8 s until the enemy is deactivated; it is started by
	/// name so that Kill can stop it by name.
	/// </summary>
	public IEnumerator PlaySleepingSounds() {
		float time = SoundManager.instance.PlaySoundFromResources(sound_bear_yawn, fireScreamAudioSource);
		
		yield return new WaitForSeconds(time + 0.3f);
		
		while(isActive){
			SoundManager.instance.PlaySoundFromResources(sound_bear_snore, fireScreamAudioSource);
			
			yield return new WaitForSeconds(0.8f);
		}
	}
	
	public void PlayOneFireScream(){
		SoundManager.instance.PlaySoundFromResources(sound_fire[Random.Range(0,sound_fire.Length)], fireScreamAudioSource, false);
	}

	/// <summary>
	/// StopCoroutine by name only stops a FireScreams coroutine that was started by name, and it
	/// also clears the burning flag.
	/// </summary>
	public void StopFirescreams(){
		StopCoroutine("FireScreams");
		myEnemyCharacter.isBurning = false;
	}
	
	/// <summary>
	/// Loops until stopped, waiting after each scream for its length plus a random 0 to
	/// FireSoundDelay seconds.
	/// </summary>
	public IEnumerator FireScreams(){
		while(true){
			float time = SoundManager.instance.PlaySoundFromResources(sound_fire[Random.Range(0,sound_fire.Length)], fireScreamAudioSource, false);
			yield return new WaitForSeconds(time + Random.value * FireSoundDelay);
		}
	}
	
	/// <summary>
	/// Common death cleanup: sleep effects, stack, colliders, kill counts, stats, hat, crate,
	/// shadow, mission events, truck slot and UI. Only a non-exploded kill with an animation name
	/// plays that animation while parented to the truck; other kills take the death pose and death
	/// sound.
	/// </summary>
	public void Kill(GrenadeManager.GrenadeType type, bool exploded = false, string animToPlay = ""){
		
		if(sleepParticles != null && sleepParticles.Length > 0)
		{
			foreach (var part in sleepParticles) {
				part.Deactivate();
			}
		}

		idleSoundSource.Stop();
		
		LoseBearStack(type);
		StopCoroutine("PlaySleepingSounds");
		
		//take off the trigger state so the enemy drops down
		foreach(Collider c in myEnemyCharacter.myColliders){
			c.enabled = true;
		}
		
		// bearsKilled counts only enemies that were not zapped and never reached the truck.
		if(!isZapped && !reachedTruck){
			EnemyManager.instance.bearsKilled++;
		}

		// Enemies that reached the truck log their attack count in buckets of 0, 1, 3 to 10, 15
		// and 20.
		if(reachedTruck){
			StatsTracking.logEvent("BearsHitTruck", "hits", StatsTracking.ToRange(attacksMade, new int[] { 0, 1, 3,4,5,6,7,8,9,10,15,20 } )  );
		}
		
		if(Random.value < 0.5f){
			myEnemyCharacter.DropHat();
		}
		
		if(isCarryingCrate){
			myEnemyVehicle.enemyCrate.BlowUpCrateDelayed(1.0f);
		}
		
		if(shadowMap != null) shadowMap.enabled = false;
		
		MissionManager.Singleton.BroadcastMessage("OnDestroyed", DestroyedMission.EnemyType.Bear, SendMessageOptions.DontRequireReceiver);
		StopFirescreams();
		RemoveEnemyFromWave();

		// The character follows the truck while the death animation plays, and UnparentCharacter
		// frees it once the animation's length has passed.
		if(!exploded && animToPlay.Length > 0){
			myEnemyCharacter.myTransform.parent = Truck.instance.transform;
			StartCoroutine(UnparentCharacter(AnimUtil.PlayAnimation(myEnemyCharacter.anim, animToPlay, false)));
		}else{
			AnimUtil.PlayAnimation(myEnemyCharacter.anim, anim_deathPose, false);
			if(myEnemyCharacter.isBurning){
				fireScreamAudioSource.Stop();
			}
			SoundManager.instance.PlaySoundFromResources(sound_death, enemyCharacterSounds);
		}
		
		// Animations are stopped a second after death so the corpse does not keep animating.
		StartCoroutine(DelayStopAnimations());
		
		CleanUpUI();
		
		GameController.instance.CheckCombo(gameObject);
		GameController.instance.BearKilled();
		
		alreadyCrashedBike = false;
	}
	
	[HideInInspector]
	public bool alreadyCrashedBike = false;

	/// <summary>
	/// Optionally carries the bike with the character during the wait, then puts the bike back
	/// under the enemy and crashes it.
	/// </summary>
	private IEnumerator UnparentCharacter(float wait, bool crashBikeAtEnd = false){
		if(crashBikeAtEnd){
			myEnemyVehicle.transform.parent = myEnemyCharacter.transform;
		}

		yield return new WaitForSeconds(wait);
		myEnemyCharacter.myTransform.parent = null;

		if(crashBikeAtEnd){
			myEnemyVehicle.transform.parent = myTransform;
			myEnemyVehicle.CrashVehicle();
		}
	}
	
	/// <summary>
	/// Also marks the enemy as dying, which makes later damage and death calls return early.
	/// </summary>
	private void RemoveEnemyFromWave(){
		CollabDiffusion.instance.RemovePursuingAgent(gameObject);
		isDying = true;
	
		if(reachedTruck || isOnFinalApproach){
			// The slot is released at most once: truckZ becomes 1001, which fails this check on
			// any later call.
			if(truckZ < 1000){
				EnemyManager.instance.ReleaseTruckZ(this);
				truckZ = 1001;  //just so it wont accidentily release the same z again
			}
		}
	}

	/// <summary>
	/// Hides the HUD only if SetUnitHUD supplied a slider.
	/// </summary>
	public void CleanUpUI(){
		if(healthBar){
			myUnitHUD.GetComponent<UnitHUD>().Activate(false);
		}
	}

	/// <summary>
	/// The isDying guard makes repeat calls no-ops, because Kill sets isDying through
	/// RemoveEnemyFromWave. Coins are dropped if awardCoins is set or the character is burning.
	/// Without awardCoins the enemy tumbles, gets a back-and-up push when zapped to death, and is
	/// killed as exploded.
	/// </summary>
	public void PlayDeathSequence(GrenadeManager.GrenadeType type, bool haybaleTrip, bool awardCoins = true, bool forceCrit = false){
		if(isDying){ return; }
		
		//If your whacked in the air => stop the anim
		if(isJumping){
			myEnemyCharacter.StopJump();
		}

		if(awardCoins || myEnemyCharacter.isBurning){
			AwardRandomCoins(forceCrit);
		}

		bool playEndAnims = true;

		running = false;
		if(!awardCoins){
			myEnemyCharacter.ApplyTumble(new Vector3(450.0f, 5.0f, RandomUtil.Rnd(zTumbleImpulses)));
			if(isZappedToDeath){
				myEnemyCharacter.ApplyForce(new Vector3(-800f, 700f, 0f));
			}
			Kill(type, true);
		}else{
			if(playEndAnims){
					myEnemyCharacter.ApplyTumble(new Vector3(450.0f, 5.0f, RandomUtil.Rnd(zTumbleImpulses)));
			}
			Kill(type, playEndAnims, "bear_deathBellyFlopEdit");
		}
		
		// An enemy still on its bike is separated from it. The bike crashes after 1 s for cluster
		// or grenade deaths, at once for bales and rocks, and with the vehicle's default delay
		// otherwise.
		if(playEndAnims && !jumpComplete){
			myEnemyCharacter.myTransform.parent = null;
			if(type == GrenadeManager.GrenadeType.Cluster || type == GrenadeManager.GrenadeType.ClusterSplit || type == GrenadeManager.GrenadeType.Grenade){
				myEnemyVehicle.CrashVehicle(1.0f);
			}else if(type == GrenadeManager.GrenadeType.FlameBale || type == GrenadeManager.GrenadeType.Haybale || type == GrenadeManager.GrenadeType.Rock){
				myEnemyVehicle.CrashVehicle(0.0f);
			}else{
				myEnemyVehicle.CrashVehicle();
			}
		}
	}
	
	/// <summary>
	/// Does nothing while continueLoading is false. A crit replaces the rolled coin value with the
	/// roll's last outcome: with an upgraded chance of 0.1 and a base of 0.05, the crit chance is
	/// 15%, and there is no chance at all when the upgrade is 0.
	/// </summary>
	private void AwardRandomCoins(bool forceCrit = false){
		if(!Singleton<LoadingScript>.GetInstance.continueLoading){ return; }
		
		int enemyCoinValue = GameParameters.GetCoinsOnEnemy();
		int curCoinCrit = GameParameters.coinsOnEnemyRoll.GetLastOutcome<int>();
		float curCrit = 0;
		if(GrenadeManager.instance.lastThrown != null){
			curCrit = GrenadeManager.instance.lastThrown.UpgradedCritChance;
		}
		float critRoll = Random.value;
		
		if(curCrit > 0 && critRoll < curCrit + GameParameters.baseCritChance){
			enemyCoinValue = curCoinCrit;
		}
		
		if(forceCrit){
			enemyCoinValue = curCoinCrit;
		}
		
		// The popup appears whenever the value equals the crit outcome, including when a normal
		// roll happens to match it.
		if(enemyCoinValue == curCoinCrit){
			didCriticalDamage = true;
			Hud.instance.ShowCriticalPopup(coinSpawn.position + new Vector3(0f, 0.5f, 0f));
		}
		
		if(enemyCoinValue > 0){
			CoinManager.instance.DropCoinHelper(coinSpawn.position, enemyCoinValue, CoinManager.DropStyle.Phys);
		}
	}
	
	[HideInInspector]
	public bool didCriticalDamage = false;

	/// <summary>
	/// The mission event is always sent as Wrench, whatever type hit the enemy. The enemy swerves,
	/// is killed as exploded, and PlayWrenchDeath handles the tumble and the bike crash.
	/// </summary>
	public void HitByNonExploding(GrenadeManager.GrenadeType type){
		if(isDying){ return; }
		
		AwardRandomCoins();
		
		MissionManager.Singleton.BroadcastMessage("OnDestroyedWith", GrenadeManager.GrenadeType.Wrench, SendMessageOptions.DontRequireReceiver);
		SwerveAndLive(type);
		Kill(type, true, "death4");
		StartCoroutine(PlayWrenchDeath());
		isOnFinalApproach = false;
	}
	
	/// <summary>
	/// Running stays true through this coroutine, so LateUpdate keeps moving the bike for about 1
	/// s. Within holdingPatternAt of the truck, speed is matched to the truck so the bike does not
	/// overtake it.
	/// </summary>
	private IEnumerator PlayWrenchDeath(){
		if(!myEnemyCharacter.isBurning)
				SoundManager.instance.PlaySoundFromResources(sound_hurt, enemyCharacterSounds);
		yield return new WaitForSeconds(0.2f);
		
		myEnemyCharacter.ApplyTumble(new Vector3(450.0f, 5.0f, RandomUtil.Rnd(zTumbleImpulses)));
		if(myTransform.position.x > Truck.instance.transform.position.x - holdingPatternAt){
			speed = (float)GameParameters.truckSpeed;
		}

		yield return new WaitForSeconds(0.8f);
		myEnemyVehicle.CrashVehicle(0f);
		running = false;
	}
	
	/// <summary>
	/// The explicit values 0 to 2 order the states from intact to fully charred.
	/// </summary>
	public enum DamageState { HEALTHY=0, DAMAGED=1, TOAST=2 }
	
	//reset vars from last wave
	public void ResetParts(){
		// Returns the enemy to its pre-spawn state for pool reuse: animations rewound, spawn
		// rotation restored, parts reset and engine sound stopped.
		if(myEnemyVehicle == null){
			return;
		}
		
		if(myEnemyVehicle.anim != null){
			myEnemyVehicle.anim.Stop();
			myEnemyVehicle.anim.Rewind();
		}
		
		if(myEnemyCharacter.anim != null){
			myEnemyCharacter.anim.Stop();
			myEnemyCharacter.anim.Rewind();
		}
		
		myTransform.localRotation = origRot;
		
		myEnemyVehicle.OnPutInPool();
		myEnemyCharacter.OnPutInPool();

		myEnemyVehicle.Reset();
		if(engineSounds != null){
			engineSounds.Deactivate();
		}else{
			audio.Stop();
		}
		
		// Grenades stuck to the enemy are detached so they are not carried along into the enemy's
		// next life.
		foreach(Grenade grenade in GetComponentsInChildren<Grenade>()){
			grenade.transform.parent = null;
		}
	}

	//Used for DevMenu integration
	public void EnableBearRenderer(bool enbld){
		// Toggles only the character's own renderers, not the vehicle's or the stacked bears'.
		foreach(Renderer r in myEnemyCharacter.myRenderers){
			r.enabled = enbld;
		}
	}

	/// <summary>
	/// Targets the top stacked bear when there is one. It waits until that Animation has stopped
	/// playing every clip, and only then plays anim2 if the enemy is still driving normally.
	/// </summary>
	IEnumerator Play1Then2(string[] anim1, string[] anim2, float delay = 0){
		yield return new WaitForSeconds(delay);
		Animation animToPlay = myEnemyCharacter.anim;
		if(bearStack.Count > 0){
			animToPlay = bearStack[bearStack.Count-1].anim;
		}
		float waitTime = AnimUtil.PlayAnimation(animToPlay, anim1[Random.Range(0, anim1.Length)], true, 1f);
		
		while(animToPlay != null && animToPlay.isPlaying){
			yield return new WaitForEndOfFrame();
		}
		
		if(!isDying && !reachedTruck && !isJumping && !isSwervingOffRoad){
			AnimUtil.PlayAnimation(animToPlay, anim2[Random.Range(0, anim2.Length)], true, 1f);
		}
	}
	
	/// <summary>
	/// The float damage is truncated to an int, and this hit awards no coins.
	/// </summary>
	public void ApplyMolotovHit(float dmg)
	{
		ApplySimpleDamage(GrenadeManager.GrenadeType.Molotov, (int)dmg, false, 0, false);
	}
	
	private IEnumerator DelayStopAnimations()
	{
		yield return new WaitForSeconds(1f);
		AnimUtil.StopAnimations(myEnemyCharacter.anim);
	}
	
	/// <summary>
	/// Pops the top bear; mission kill credit is sent only for a real weapon type, not for None.
	/// </summary>
	void LoseTopBear(GrenadeManager.GrenadeType type){
		if(bearStack.Count > 0){
			bearStack[bearStack.Count-1].KnockOff();
			bearStack.RemoveAt(bearStack.Count-1);
			if(type != GrenadeManager.GrenadeType.None){
				MissionManager.Singleton.BroadcastMessage("OnDestroyedWith", type, SendMessageOptions.DontRequireReceiver);
				MissionManager.Singleton.BroadcastMessage("OnDestroyed", DestroyedMission.EnemyType.Bear, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	/// <summary>
	/// Each knocked-off bear gets its own pair of mission events, unless the type is None.
	/// </summary>
	void LoseBearStack(GrenadeManager.GrenadeType type){
		if(bearStack.Count > 0){
			foreach(EnemyExtraBikeBear bear in bearStack){
				bear.KnockOff();
				if(type != GrenadeManager.GrenadeType.None){
					MissionManager.Singleton.BroadcastMessage("OnDestroyedWith", type, SendMessageOptions.DontRequireReceiver);
					MissionManager.Singleton.BroadcastMessage("OnDestroyed", DestroyedMission.EnemyType.Bear, SendMessageOptions.DontRequireReceiver);
				}
			}
			// A new list replaces the old one rather than clearing it.
			bearStack = new List<EnemyExtraBikeBear>();
		}
	}
	
	//knocks all stacked bears to toast. Used for when the bike crashes.
	private void CharBearStack(){
		if(bearStack.Count > 0){
			foreach(EnemyExtraBikeBear bear in bearStack){
				bear.UpdateDamageState(DamageState.TOAST);
			}
		}
	}
	
	/// <summary>
	/// Checks every 0.1 s for up to 5 s. The stack taunt names are a subset of anim_specialIdle, so
	/// both kinds of taunt are covered.
	/// </summary>
	private IEnumerator CheckForIdleInterrupt(){
		float endTime = Time.time + 5f;
		
		Animation animToCheck = myEnemyCharacter.anim;
		if(bearStack.Count > 0){
			animToCheck = bearStack[bearStack.Count-1].anim;
		}
		
		while(Time.time < endTime){
			yield return new WaitForSeconds(0.1f);
			
			bool playingAnyIdle = false;
			foreach(string animName in anim_specialIdle){
				if(animToCheck.IsPlaying(animName)){
					playingAnyIdle = true;
				}
			}
			
			if(!playingAnyIdle){
				idleSoundSource.Stop();
				break;
			}
		}
	}
	
	//used by shield
	public void PlayTruckHitAnimation()
	{
		// Plays the truck-hit reaction and then returns to the attack animation.
		StartCoroutine(AnimUtil.Anim1ThenAnim2(myEnemyCharacter.anim, anim_hit, anim_attack));
	}
	
	//used by the tech tree
	public void StartFlail(){
		// Starts every bear flailing at a random frame so they do not move in sync.
		AnimUtil.PlayAnimationAtRandomFrame(myEnemyCharacter.anim, RandomUtil.Rnd(anim_flail));
		if(bearStack.Count > 0){
			foreach(EnemyExtraBikeBear bearOnStack in bearStack){
				AnimUtil.PlayAnimationAtRandomFrame(bearOnStack.anim, RandomUtil.Rnd(anim_flail));
			}
		}
	}
}
