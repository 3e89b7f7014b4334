/*
 * Drives the player's truck: each frame it moves along +x at GameParameters.truckSpeed and
 * publishes its position in a static field. It keeps health in step with the Hud bar and blocks
 * damage while a gradual repair runs. Health reaching zero starts the death sequence once, which
 * ends in GameController.PlayerDied. A repeating TrackDistance call scores distance one increment
 * at a time, leaving out the ground covered while the weapon dialog is open. ResetHealth must
 * clear playingDeath before scoring or death can happen again. The truck model and skybox are
 * loaded by the current scene's name.
 */
using UnityEngine;
using System.Collections;

public class Truck : MonoBehaviour
{
	float currentSpeed = 0;
	
	[HideInInspector]
	public int health = 0;
	public Transform grenadeSpawnPoint;
	public bool takesGrenadeDamage = false;
	
	public static Truck instance;
	SmoothShake3[] cameraTweens;
	
	public static Vector3 s_v3TruckPosition;

    public ParticleHelper deathExplosion;
    public Renderer truckRenderer;

    Transform myTransform = null;

    [HideInInspector]
    public bool playingDeath = false;
	public Transform tailGate;
	public ParticleHelper repairParticles;
	bool isRepairing = false;

    public ParticleHelper damageParticlesLeft;
    public ParticleHelper damageParticlesRight;

	public CameraShake cameraShake;
	
	Vector3 startPosition;
	Vector3 moveVector = Vector3.zero;
	[HideInInspector]
	public float timeOfLastRepair = -1f;
	
	public static float defaultSpeed = 25f;

    public GameObject truckModelParent;
    Vector3 truckModelPos = new Vector3(0f, -0.25f, 2.25f);
    Vector3 truckModelScale = new Vector3(1.85f, 1.7f, 1.7f);

    public Renderer skybox;

    Explosion playDeathExplosion;
	
	void Awake()
	{
		instance = this;
		
		myTransform = transform;
        startPosition = myTransform.position;
	
		currentSpeed = GameParameters.truckSpeed;
		
		// Removed again in OnDestroy so the event does not keep calling a destroyed truck.
		Menu.OnUnPauseListener += UnPauseListener;
		
		cameraTweens = GetComponentsInChildren<SmoothShake3>();
	}
	
	void Start()
	{		
		if(!SoundManager.instance.SoundEnabled())
			audio.Stop();
		
		ResetHealth();
        SetupTruckModel();
        SetupSkybox();

		// GetGamesPlayed adds 1 to the stored count, so <= 1 means no game is recorded yet. The
		// key is written before the coroutine starts, so the grant begins only while the key is
		// absent.
		if(LifetimeStatsTracker.instance.GetGamesPlayed() <= 1 && !KeychainPrefs.HasKey("GaveStartCoins"))
		{
			KeychainPrefs.SetInt("GaveStartCoins", 1);
			StartCoroutine(AssignStartCoins());
		}
	}
	
	IEnumerator AssignStartCoins()
	{		
		// With timeScale 1 this polls every 0.1 s for about 5 s. If coinStartValue is still not
		// positive by then, a fixed 250 coins is given.
		float timeoutLength = 5 * GameController.timeScale;
		float startTime = Time.time;
		
		while(Time.time < startTime + timeoutLength)
		{				
			yield return new WaitForSeconds(0.1f);
			
			if((int)GameParameters.coinStartValue > 0)
			{
				InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Coins, (int)GameParameters.coinStartValue, InventoryManager.TransactionType.Earned, true);
				yield break;
			}
		}
		
		InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Coins, 250, InventoryManager.TransactionType.Earned, true);
	}
	
	void OnDestroy()
	{
		Menu.OnUnPauseListener -= UnPauseListener;
	}
		
	void Update()
	{
        moveVector = myTransform.position;
        
        // Stored before the move, so the static position lags this frame's step.
        s_v3TruckPosition = moveVector;
        // Example: at 25 units/s and a 0.02 s frame the truck advances 0.5 units.
        moveVector.x += GameParameters.truckSpeed * Time.deltaTime;
		
		myTransform.position = moveVector;
	}
	
	public void QuickShake(float dur = 0.4f)
	{
		if( this.cameraShake != null )
		{
			this.cameraShake.QuickShake( dur );
		}
	}

    public void HealToMax()
    {
		StartCoroutine("GradualHealToMax");
		repairParticles.ActivateAndPlay(null, 10);
		
		timeOfLastRepair = Time.time;
    }
	
	/// <summary>
	/// Only a float copy rises, at about 5 points per second, and the HUD shows it; health itself
	/// jumps to max at the end. Example: 50 of 100 takes about 10 s. isRepairing makes TakeDamage
	/// ignore hits until then.
	/// </summary>
	IEnumerator GradualHealToMax()
	{
		isRepairing = true;
		int maxHealth = (int)GameParameters.truckHitPoints;
		float startHealth = health;

		while (startHealth < maxHealth)
		{
			startHealth = startHealth + (Time.deltaTime * 5);
			Hud.UpdateHealth(startHealth / (float)maxHealth);
			yield return new WaitForSeconds(Time.deltaTime);
		}

		health = maxHealth;
		Hud.UpdateHealth(1f);
		isRepairing = false;
	}
	
	public bool IsMaxHealth()
	{
		// Exact equality with the int-cast hit points, so a truck above max does not count.
		return health == (int)GameParameters.truckHitPoints;
	}
	
	public void SetHealth(int h)
	{
		health = h;
		Hud.UpdateHealth((float)health / (float)(int)GameParameters.truckHitPoints);
	}

    public void TakeDamage( int damage )
    {
		// Damage is dropped completely during a gradual repair.
		if(isRepairing)
			return;
		
        health -= damage;

        // Clamped to zero. Example: max 100, health 30, damage 50 gives -20, stored as 0, and the
        // bar shows 0. playingDeath makes later hits at zero not restart the death sequence.
        if ( health <= 0 )
        {
            health = 0;

            if ( !playingDeath )
            {
                playingDeath = true;
                Hud.instance.ShowGameOverText();
                StartCoroutine( PlayDeath() );
				SaveGame.instance.DelSavedGame();
            }
        }

        Hud.UpdateHealth((float)health / (float)(int)GameParameters.truckHitPoints);
		QuickShake();
    }

    IEnumerator PlayDeath()
    {
		// Stops distance scoring, which playingDeath would also stop inside the loop.
		CancelInvoke("TrackDistance");
		CoinGoblin.bossInstance.AddDistance();
		
		SoundManager.instance.PlaySoundFromResources("Sounds/Game/SndGame_nuke_explode", false, 1f, true);
		LaunchBombs.instance.RemoveWeapon();
		foreach(SmoothShake3 tween in cameraTweens)
			tween.TweenedReset();
		
        deathExplosion.ActivateAndPlay(null, 10);
		
		EnemyCharacter[] enemies = tailGate.gameObject.GetComponentsInChildren<EnemyCharacter>();
		foreach(EnemyCharacter enemy in enemies)
		{
			enemy.ApplyExplosion(new Vector2(-0.1f, 10f) , true);	
			enemy.enemyObject.Kill(GrenadeManager.GrenadeType.None, true, string.Empty);
		}

        yield return new WaitForSeconds(2.2f);

        yield return StartCoroutine(EnemyManager.instance.PlayUnlockLevelDialogs());
        
        // PlayerDied waits until any weapon level dialog opened by the unlock step is closed.
        while (WeaponLevelDialog.instance.isActive)
        {
            yield return null;
        }
        
        GameController.instance.PlayerDied();
    }
    
    void UpdateDamageVisuals()
    {
    }
    
    public void ResetHealth()
    {
        // Clearing this lets TrackDistance score again and lets a later death play.
        playingDeath = false;
        
        health = (int)GameParameters.truckHitPoints;
        
        Hud.UpdateHealth(1f);
    }
    
	#region Reset Parameters
	public void Reset()
	{		
		ResetHealth();
		ResetDistance();
		StartCoroutine(ResetPosition());
	}
	IEnumerator ResetPosition()
	{
		myTransform.position = startPosition;
		// Speed is held at zero for 0.1 s while the road tiles reset, then restored.
		currentSpeed = 0;
		RoadTileManager.instance.Reset();
		
		yield return new WaitForSeconds(0.1f);
		currentSpeed = GameParameters.truckSpeed;
	}
	#endregion
	
	#region Distance Tracking
	/// <summary>
	/// State for TrackDistance: the start x, the distance scored so far as a target, and the x
	/// covered while the weapon dialog was open, which is subtracted.
	/// </summary>
	int distanceScoreIncrements = 1;
	float lastXBeforePause = -1f;
	float distanceStart = 0;
	float distance = 0;
	float nextDistanceTarget = 0;
	float totalDistanceDurPause = 0;
	bool wasWeaponDialogUp = false;
	bool sentTapjoyScoreEvent = false;
	
	public void ResetDistance()
	{
		wasWeaponDialogUp = false;
		lastXBeforePause = -1f;
		totalDistanceDurPause = 0;
        distanceStart = transform.position.x;
		distance = 0;
		nextDistanceTarget = 0;
		// Runs TrackDistance every 0.1 s until PlayDeath cancels it.
		InvokeRepeating("TrackDistance", 0, .1f);
	}
	void TrackDistance()
	{
		if(WeaponLevelDialog.instance.isActive)
		{
			// Only the first tick with the dialog open records x, so the whole dialog period is
			// measured from that point.
			if(!wasWeaponDialogUp)
				lastXBeforePause = transform.position.x;
			
			wasWeaponDialogUp = true;
			return;
		}
		else
		{
			if(wasWeaponDialogUp)
			{
				// Example: dialog opens at x=100 and closes at x=160, so 60 is subtracted from
				// then on.
				totalDistanceDurPause += transform.position.x - lastXBeforePause;
				wasWeaponDialogUp = false;
			}
		}
		
		distance = transform.position.x - distanceStart - totalDistanceDurPause;
		
		if( EnemyManager.instance != null && EnemyManager.instance.errorDetected )
		{
			return;
		}
		
		// Scores as many increments per 0.1 s tick as needed to reach the current distance.
		while (distance > nextDistanceTarget && !playingDeath)
		{
			// The first increment, with the target still at 0, scores but does not broadcast.
			// Example: distance 3.4 from target 0 gives 4 ScoreDistance calls and 3 OnTravelled
			// broadcasts, leaving the target at 4.
			if(nextDistanceTarget != 0)
				MissionManager.Singleton.BroadcastMessage ("OnTravelled", distanceScoreIncrements, SendMessageOptions.DontRequireReceiver);
			
			if(false == sentTapjoyScoreEvent && "Google" == GameConstants.app_platform && GameController.instance.distance > 2000)
			{
				// Not reset by ResetDistance, so it fires at most once per truck instance.
				sentTapjoyScoreEvent = true;
				TapjoyPlugin.ActionComplete("TAPJOY_ACTION_ID");
			}

		    nextDistanceTarget += distanceScoreIncrements;
			GameController.instance.ScoreDistance(distanceScoreIncrements);
		}
	}
	#endregion
	
	public void ApplyDamageFromExplosion(Grenade.ExplosionInfo explosionInfo)
	{
		if(!takesGrenadeDamage) 
		{
			return;
		}
		// Distance is measured in the x-z plane, because the truck's own y is used. Damage scales
		// with sqrt(1/dist): dist 4 gives 0.5, so power 40 deals 20, while dist 0.25 doubles the
		// power.
		float dist = Vector3.Distance(new Vector3(explosionInfo.x,transform.position.y,explosionInfo.z), transform.position);
		float pwr = Mathf.Sqrt(1 / dist);
	
		TakeDamage((int)(pwr * explosionInfo.power));
		transform.GetComponentInChildren<SmoothShake3>().OverrideShake(10f);
	}

    public Transform GetTailGateObject()
    {
    	return tailGate;
    }

    void UnPauseListener()
    {
    }

    public void PlayDamageParticles(bool right)
    {
        if (right)
        {
            damageParticlesRight.ActivateAndPlay(null, 10);
        }
        else
        {
            damageParticlesLeft.ActivateAndPlay(null, 10);
        }
    }
	
	public void EnableSounds(bool enabl)
	{
		if(enabl)
			audio.Play();
		else audio.Stop();
	}


    public void SetupTruckModel()
    {
        if (truckModelParent != null)
            Destroy(truckModelParent);

        // Loads the prefab named after the current scene; the instance must carry a
        // TruckModelPrefab component for its renderer to be read.
        GameObject truckModelPrefab = (GameObject)Resources.Load("TruckPrefabs/truck_" + RoadTileManager.instance.GetCurrentSceneInfo().sceneName, typeof(GameObject));
        GameObject newTruckModelParent = (GameObject)Instantiate(truckModelPrefab);

        newTruckModelParent.transform.parent = tailGate;
        newTruckModelParent.transform.localScale = truckModelScale;
        newTruckModelParent.transform.localPosition = truckModelPos;
        newTruckModelParent.transform.localRotation = Quaternion.identity;

        truckModelParent = newTruckModelParent;
        truckRenderer = newTruckModelParent.GetComponent<TruckModelPrefab>().truckRenderer;
        // The tailgate shake plays its bump animation on the newly loaded model.
        tailGate.GetComponent<SmoothShake3>().bumpAnim = newTruckModelParent.animation;

        
        
    }

    public void SetupSkybox()
    {
        // The skybox texture is also chosen by the current scene's name.
        skybox.material.mainTexture = (Texture2D)Resources.Load("Textures/BG/skybox_" + RoadTileManager.instance.GetCurrentSceneInfo().sceneName, typeof(Texture2D));

    }



}
