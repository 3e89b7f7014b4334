/*
 * Moves an on-screen crosshair by tilting the device and fires shots along a ray from the main
 * camera through it. Each frame Update reads calibrated acceleration, scales it by a speed that
 * grows with tilt, clamps the result to the UI camera's pixel rect, and asks the HUD for a
 * recalibration prompt once the crosshair has sat on the top or bottom edge for a second. Shots
 * come from Fire for non full-auto guns, or from OnPress and the repeat loop in Update for
 * full-auto ones. DoShot does nothing visible while the Reload coroutine has isReloading set. The
 * scope's scale tween is shared by BringInScope, BringOutScope and the recoil pulse, and each of
 * them rewrites its callback and values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Gun : MonoBehaviour {
	[HideInInspector]
	public int shotsTaken;
	public TweenScale bringInScope;
	public TweenPosition kickbackScope;

	private float xAccel = 0.0f;
	private float yAccel = 0.0f;
	private float accelCurve = 4.0f;
	/// <summary>
	/// Pixels per frame at zero tilt, scaled to screen width in Awake: 43 at 1024 pixels wide, 86
	/// at 2048.
	/// </summary>
	private float baseSpeed;
	private float baseSpeedModifier = 2.0f;
	private float xSpeedModifier = 2.0f;
	private float ySpeedModifier = 2.0f;
	/// <summary>
	/// Set by DoShot and cleared only when Reload finishes; it blocks both single shots and the
	/// full-auto repeat.
	/// </summary>
	private bool isReloading = false;

	public UIWidget bulletFG;
	public UIWidget bulletBG;
	public GameObject crosshairWidget;
	private Transform myTransform;
	private Vector3 pos = Vector3.zero;
	public RefillSlider reloadProgress;	
	public Camera uiCamera;
	public Camera mainCamera;
	private Rect screenRect;
	private KittensGameController controller;
	private Vector3 zeroAxis;
	private Vector3 curAccel;
	private float calibCheckThreshold = 1.0f; // 1 second
	private bool checkingCalib = false;
	[HideInInspector]
	public GunEquippable equippedGun;
	private InGameHud hud;
	public GameObject bulletDecal, bulletPerspDecal, arrowDecal, arrowPerspDecal;
	public GunEquippable fallBackGun; // reference to a prefab, not the instance
	public ParticleHelper explosionEffect;
	private ParticleHelper explosionEffectInstance;
	public ParticleHelper explosionEffect2;
	private ParticleHelper explosionEffect2Instance;
	
	/// <summary>
	/// Set only by calibrateAccelerometer, which ReCalibrate calls; getAccelerometer applies it to
	/// every reading.
	/// </summary>
	private Matrix4x4 calibrationMatrix;
	/// <summary>
	/// The scope tween's own from, to and duration, saved by BringInScope so BringOutScope can
	/// restore them after TweenScopeOnShot has overwritten them.
	/// </summary>
	private Vector3 scopeZoomFrom;
	private Vector3 scopeZoomTo;
	private float zoomDur;
	private bool broughtOutScope = false;
	/// <summary>
	/// Seconds the crosshair has spent clamped to the top or bottom edge; reset when it leaves the
	/// edge.
	/// </summary>
	private float timeStuckOnEdge = 0;
	private float breathMinX = -1;
	private float breathMaxX = 1;
	private float breathMinY = -1;
	private float breathMaxY = 3;
	private float breathTargetX = 1;
	private float breathTargetY = 3;
	private float breathAdjustSpeedX = 0.4f; // time to oscillate
	private float breathAdjustSpeedY = 0.2f; // time to oscillate
	private float breathXAdjust = 0;
	private float breathYAdjust = 0;
	
	private Vector3 lastShot = Vector3.zero;
	private float breathStartX;
	private float breathStartY;
	private float startTimeX;
	private float startTimeY;
	private bool resetBreathBob = false;
	private bool triggerPressed = false;
	/// <summary>
	/// Countdown in seconds to the next full-auto shot while the trigger is held.
	/// </summary>
	private float waitTillNextShot = 0.0f;
	
	// do not allow too many missed VO about the player not firing a proper shot
	// at the same time, they may not shot for long (non auto weapons), allow more missed shots VO
	private bool fired;
	private bool lastShotDebuged;
	/// <summary>
	/// Realtime of the last miss voice line for full-auto guns, used to space them at least 3
	/// seconds apart.
	/// </summary>
	private float lastMissedVOTime;

	// Use this for initialization
	void Awake() {
		ObjectBroker.Register(this);
		baseSpeed = Screen.width / 1024.0f * 43.0f;
	}
	
	void Start () {
		myTransform = transform;
		pos = myTransform.position;
		
		if(uiCamera == null)
			uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		if(mainCamera == null)
			mainCamera = Camera.main;
		
		// Cached once, so every later clamp uses the UI camera's pixel rect as it was at Start.
		screenRect = uiCamera.pixelRect;
		
		controller = ObjectBroker.Get<KittensGameController>();
		hud = ObjectBroker.Get<InGameHud>();
		crosshairWidget.SetActive(false);
		bulletFG.enabled = false;
		bulletBG.enabled = false;

		equippedGun = (GunEquippable) InventoryManager.instance.GetCurrentlyEquipped(StoreManager.EquipType.Gun);
		if (equippedGun == null) {
			equippedGun = fallBackGun;
			Debug.LogError("Falling back to default gun, something wasn't right");
		}

		// Effect instances exist only if the gun equipped at Start is explosive; DoShot checks
		// them for null before playing.
		if (explosionEffect != null && equippedGun.isExplosive == true) {
			explosionEffectInstance = Instantiate(explosionEffect) as ParticleHelper;
		}
		if (explosionEffect2 != null && equippedGun.isExplosive == true) {
			explosionEffect2Instance = Instantiate(explosionEffect2) as ParticleHelper;
		}
		reloadProgress.Fill();
	}
	
	void OnDestroy() {
		checkingCalib = false;
		// Stops a pending Reload and DelayedTweenBack along with any other coroutine on this
		// object.
		StopAllCoroutines();
	}

	void calibrateAccelerometer() {
      	Vector3 accel = Input.acceleration;
      	// Rotation from a flat, screen-up pose to the current gravity; its inverse maps this
      	// holding pose back to flat, so later readings measure tilt relative to how the device was
      	// held here.
      	Quaternion rotateQuaternion = Quaternion.FromToRotation(new Vector3(0, 0, -1), accel );
      	Matrix4x4 matrix = Matrix4x4.TRS(Vector3.zero, rotateQuaternion, new Vector3(1,1,1));
      	calibrationMatrix = matrix.inverse;
    }
	
	Vector3 getAccelerometer(Vector3 accelerator) {
      	Vector3 accelrationAdjusted = calibrationMatrix.MultiplyVector(accelerator);
      	return accelrationAdjusted;
	}
	
    public void ReCalibrate() {
        // Recentres the crosshair at the same moment the tilt baseline is reset.
        transform.localPosition = Vector3.zero;
        calibrateAccelerometer();
    }
    
	/// <summary>
	/// Returns the seconds until the zoom ends, delay included; when it ends, the tween calls
	/// EnableCrosshairs by name on this object, which turns Update's aiming on.
	/// </summary>
	public float BringInScope() {
		bringInScope.Play(true);
		bringInScope.callWhenFinished = "EnableCrosshairs";
		bringInScope.eventReceiver = this.gameObject;
        scopeZoomFrom = bringInScope.from;
        scopeZoomTo = bringInScope.to;
        zoomDur = bringInScope.duration;
		return bringInScope.duration + bringInScope.delay;
	}
	
	/// <summary>
	/// Relies on BringInScope having run first, since it restores the values saved there; fast
	/// shortens the reverse play to 0.1 seconds, and BroughtOut then deactivates the scope object.
	/// </summary>
	public void BringOutScope(bool fast = false) {
		bringInScope.Play(false);
		bringInScope.StopAllCoroutines();
		bringInScope.Reset();
		
		bringInScope.delay = 0;
        bringInScope.from = scopeZoomFrom;
        bringInScope.to = scopeZoomTo;
        bringInScope.duration = zoomDur;
		
		bringInScope.callWhenFinished = "BroughtOut";
		bringInScope.eventReceiver = this.gameObject;
		
		if(fast) {
			bringInScope.duration = 0.1f;
		}
		
		bringInScope.Play(false);
		broughtOutScope = true;
	}
	
	private void BroughtOut() {
		bringInScope.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Recoil: the scope pulses from scale 1.5 to 1.7 over 0.15 seconds and then calls TweenBack,
	/// while the kickback tween moves it from its current local position by a random -5 to 5 in x
	/// and 20 to 40 in y.
	/// </summary>
	private void TweenScopeOnShot() {
		bringInScope.callWhenFinished = "TweenBack";
		bringInScope.eventReceiver = gameObject;
		bringInScope.delay = 0;
		bringInScope.duration = 0.15f;
		bringInScope.from = new Vector3(1.5f, 1.5f, 1.5f);
		bringInScope.to = new Vector3(1.7f, 1.7f, 1.7f);
		bringInScope.Play(true);
		
		kickbackScope.ResetIteration();
		kickbackScope.from = transform.localPosition;
		kickbackScope.to = transform.localPosition + new Vector3(RandomUtil.Rnd(-5f, 5f), RandomUtil.Rnd(20f, 40f), 0f);
		kickbackScope.Play(true);	
	}
	
	private void TweenBack() {
		// The callback is cleared so the reverse playback does not call TweenBack again;
		// restarting the coroutine keeps only one delayed reversal pending.
		bringInScope.callWhenFinished = string.Empty;
		StopCoroutine("DelayedTweenBack");
		StartCoroutine("DelayedTweenBack");
	}
		
	private IEnumerator DelayedTweenBack() {
		yield return new WaitForSeconds(0.15f);
		bringInScope.Play(false);
	}
	
	// onfinish bring in scope call
	public void EnableCrosshairs() {
		crosshairWidget.SetActive(true);	
		bulletFG.enabled = true;
		bulletBG.enabled = true;
		hud.ActivatePortrait();
	}
	
	// Update is called once per frame
	void Update () {
		// Aiming starts only after EnableCrosshairs activates the crosshair and stops while the
		// game is paused.
		if (crosshairWidget == null || !crosshairWidget.activeSelf || Time.timeScale == 0)
			return;
		
		curAccel = getAccelerometer(Input.acceleration);
		yAccel = curAccel.y;
		xAccel = curAccel.x;
		
		if(ToggleMusic.IsInverted()) {
			yAccel = -yAccel;
		}

		// Speed grows with tilt: with baseSpeed 43 and tilt 0.25 the speed is 43 × 2 = 86 and the
		// move is 21.5 pixels; at tilt 0.5 it is 43 × 3 = 129 and the move is 64.5, so doubling
		// the tilt triples the step.
		xSpeedModifier = baseSpeed * (1.0f + accelCurve * Mathf.Abs(xAccel));
		ySpeedModifier = baseSpeed * (1.0f + accelCurve * Mathf.Abs(yAccel));
		
		
		// Get current mouse pos in global UI pos
		pos = uiCamera.WorldToScreenPoint(myTransform.position);

		// Move the camera based on our accel, with my built in curve
        pos.x += xAccel * xSpeedModifier;
        pos.y += yAccel * ySpeedModifier;
        
        // Clamp the screen
		if(pos.x < screenRect.xMin) {
			pos.x = screenRect.xMin;
		} else if (pos.x > screenRect.xMax) {
			pos.x = screenRect.xMax;
		}
		
		if(pos.y < screenRect.yMin) {
			pos.y = screenRect.yMin;
		} else if (pos.y > screenRect.yMax) {
			pos.y = screenRect.yMax;
		}
		
		// Check for calibration
		if(pos.y == screenRect.yMax || pos.y == screenRect.yMin) {
			// check 1 second later if we're still here and if we should pop up calibration
			timeStuckOnEdge += Time.deltaTime;
		} else if(timeStuckOnEdge != 0) {
			hud.HidePromptRecal();
			timeStuckOnEdge = 0;
		}
		
		// Once past the threshold, ShowPromptRecal is called on every frame until the crosshair
		// leaves the edge.
		if(timeStuckOnEdge >= calibCheckThreshold) {
			hud.ShowPromptRecal();
		}
		

		pos = uiCamera.ScreenToWorldPoint(pos);
		if (myTransform.position != pos)
            myTransform.position = pos;
		
		// Full-auto repeat: the first shot fires in OnPress, later ones each time reloadTime has
		// elapsed and the reload has finished while held.
		if (triggerPressed) {
			waitTillNextShot -= Time.deltaTime;
			if (waitTillNextShot <= 0 && !isReloading) {
				// reloadTime doubles as the fire interval, and a shot also waits for the reload
				// bar, so the slower of the two sets the rate.
				waitTillNextShot = equippedGun.reloadTime;
				DoShot();
			}
		}
	}

	void OnPress() {
		// Only full-auto guns respond, and only when the mouse button went down or the first touch
		// began on this frame.
		if (equippedGun.reloadStyle == GunEquippable.ReloadType.FullAuto) {
			if (Input.GetMouseButtonDown(0) ||
				Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began) {
				triggerPressed = true;
				DoShot();
				waitTillNextShot = equippedGun.reloadTime;
			}
		}
	}
	
	void OnRelease() {
		if (equippedGun.reloadStyle == GunEquippable.ReloadType.FullAuto) {
			if (Input.GetMouseButtonUp(0) ||
				Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended) {
				triggerPressed = false;
			}
		}
	}

	public void Fire() {
		// Single-shot path for guns that are not full-auto; those fire through OnPress and Update
		// instead.
		if (equippedGun.reloadStyle != GunEquippable.ReloadType.FullAuto) {
			DoShot();
		}
	}

	public void DoShot() {
		// Shots are ignored outside a game, and in daily reward mode once no shots remain.
		if (controller == null || !controller.inGame) return;
        // NOTE: Cannot shoot in daily reward mode after you've taken a shot
        if ((bool) controller.dailyRewardTarget && DailyRewardManager.instance.shotsRemaining <= 0) return;

		// Set even when the shot is blocked by reloading.
		fired = true;
		if (isReloading == false) {
			controller.ShotFired();
			TweenScopeOnShot();
			if (SystemInfo.supportsVibration && ToggleMusic.IsVibrateEnabled()) {
				Handheld.Vibrate();
			}
			shotsTaken++;
			lastShotDebuged = false;
			
			float cooldown = 0.65f;
			if(SoundManager.instance != null) {
				// Slowed time means slo-mo is active
				if(Time.timeScale < 0.9) {
					SoundManager.instance.PlaySoundFromResources(equippedGun.shotSoundPath, null, true, 0.2f, false, false, 0.5f);
				} else {
					SoundManager.instance.PlaySoundFromResources(equippedGun.shotSoundPath, true, 0.2f, false);
				}
			}
			// The reload starts before the ray is cast, so the next shot is blocked whatever this
			// one hits.
			isReloading = true;
			StartCoroutine(Reload(cooldown));
			
			lastShot = uiCamera.WorldToScreenPoint(myTransform.position);
			
			// The ray runs from the main camera through the crosshair's screen point and reaches
			// 500 units.
			Ray ray = Camera.main.ScreenPointToRay(lastShot);
			RaycastHit[] hits = Physics.RaycastAll(ray, 500);
			bool missedShot = true;
			// Smallest z among Block colliders, starting at 100; enemies are hit only if nearer,
			// so a block at z 20 shields an enemy at z 30 but not one at z 10.
			float blockZ = 100;
			// The hit point with the smallest z becomes the blast centre; with no hits it stays at
			// (0, 0, 1000).
			Vector3 explosionCenter = new Vector3(0, 0, 1000);
			List<GameObject> targetCol = new List<GameObject>();
			
			foreach (RaycastHit hit in hits) {
				// RaycastAll returns hits in no set order, so the nearest point is found by
				// comparing z.
				if(hit.point.z < explosionCenter.z) {
					explosionCenter = hit.point;
				}

				if(hit.collider.gameObject.tag == "Enemy") {
					targetCol.Add(hit.collider.gameObject);
					missedShot = false;					
				} else if(hit.collider.CompareTag("Block")) {
					if(hit.collider.transform.position.z < blockZ)
						blockZ = hit.collider.transform.position.z;
					if(equippedGun.usesArrowDecal && arrowDecal !=null) {
						Instantiate(arrowDecal, hit.point + new Vector3(0,0,-0.1f), Quaternion.identity);
					} else if (!equippedGun.usesArrowDecal && bulletDecal != null) {
						Instantiate(bulletDecal, hit.point + new Vector3(0,0,-0.1f), Quaternion.identity);
					}
				} else if(hit.collider.CompareTag("BulletHoles")) {
					if(equippedGun.usesArrowDecal && arrowDecal != null) {
						Instantiate(arrowDecal, hit.point + new Vector3(0,0,-0.1f), Quaternion.identity);
					} else if (!equippedGun.usesArrowDecal && bulletDecal != null) {
						Instantiate(bulletDecal, hit.point + new Vector3(0,0,-0.1f), Quaternion.identity);
					} else {
						Debug.LogWarning("No bullet decal prefab on gun");
					}
				} else if(hit.collider.CompareTag("BulletsPersp")) {
					if(equippedGun.usesArrowDecal && arrowPerspDecal != null) {
						Instantiate(arrowPerspDecal, hit.point + new Vector3(0,0,-0.1f), Quaternion.identity);
					} else if (!equippedGun.usesArrowDecal && bulletPerspDecal != null) {
						Instantiate(bulletPerspDecal, hit.point + new Vector3(0,0,-0.1f), Quaternion.identity);
					} else {
						Debug.LogWarning("No bullet perspective decal prefab on gun");
					}
				} else if(hit.collider.CompareTag("TargetArea")) {		
					// no op;
				} else {
					if(hit.collider.CompareTag("EnviroElement")) {
						missedShot = false; // breaking something not a miss!
					}
					hit.collider.gameObject.SendMessage("IsHit", SendMessageOptions.DontRequireReceiver);
				}
			}
			
			// Enemies are handled after the loop because blockZ is known only once every hit has
			// been seen.
			foreach (GameObject obj in targetCol) {
				if(obj.transform.position.z < blockZ)
					obj.SendMessage("IsHit", SendMessageOptions.DontRequireReceiver);
			}
			
			if (equippedGun.isExplosive) {
				if (explosionEffectInstance !=null)
				{
					explosionEffectInstance.transform.position = explosionCenter - new Vector3(0,0,0.5f);
					explosionEffectInstance.ActivateAndPlay(null,20);
				}
				if (explosionEffect2Instance != null) {
					explosionEffect2Instance.transform.position = explosionCenter - new Vector3(0,0,0.2f);
					explosionEffect2Instance.ActivateAndPlay(null,20);
				}
				SoundManager.instance.PlaySoundFromResources(equippedGun.explosionSoundPath, null,true,equippedGun.explosionVolume);
				if (equippedGun.explosionRadius > 0) {
					// Targets are searched at twice the radius, while physics colliders use the
					// radius itself.
					List<Target> inRange = controller.TargetsInRange(explosionCenter, equippedGun.explosionRadius*2);
					foreach (Target target in inRange) {
						target.HitByExplosion();
					}
					Collider[] colliders = Physics.OverlapSphere(explosionCenter, equippedGun.explosionRadius);
					foreach(Collider collider in colliders) {
						collider.gameObject.SendMessage("HitByExplosion", SendMessageOptions.DontRequireReceiver);
					}
				} else {
					Debug.LogWarning("Explosive gun had 0 radius");
				}
			}
			if(missedShot) {
				// Full-auto misses can fire many times a second, so their voice line is limited by
				// the 3-second spacing.
				if(equippedGun.reloadStyle == GunEquippable.ReloadType.FullAuto) {
					if(Time.realtimeSinceStartup - lastMissedVOTime > 3) {
						if(SoundList.PlayEveryX(SoundList.voMissShot, "missShot", 2, 4)) {
							lastMissedVOTime = Time.realtimeSinceStartup;
						}
					}
				} else {
					SoundList.PlayEveryX(SoundList.voMissShot, "missShot", 2, 4);
				}
			}
			if(!equippedGun.isSilenced) {
				// Unsilenced shots are reported to the controller as heard.
				controller.GunShotHeard();
			}
		}
	}
	
	private IEnumerator Reload(float shotDur) {
		// Waits waitToReloadTime, plays the sound for manual guns, then waits while the bar
		// empties and refills over reloadTime before shots are allowed again.
		yield return new WaitForSeconds(equippedGun.waitToReloadTime);
		if(equippedGun.reloadStyle == GunEquippable.ReloadType.Manual && SoundManager.instance != null) {
			SoundManager.instance.PlaySoundFromResources(equippedGun.reloadSoundPath, true, 0.2f);
		}
		yield return StartCoroutine(reloadProgress.EmptyAndRefillRoutine(equippedGun.reloadTime));
		isReloading = false;
	}
}
