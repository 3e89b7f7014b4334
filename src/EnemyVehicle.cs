/*
 * Turns an EnemyPart into a vehicle body that crashes, tumbles or blows up along with an optional
 * crate accessory. ChildSpawnStuff, run from OnSpawn, resets the crate, the backup collider, the
 * particles and the collision detector. A hit from another enemy, a jump or an outside call leads
 * to CrashVehicle. CrashVehicle rolls a chance to explode at once, or else tumbles with a further
 * chance of a delayed explosion. This class's ApplyExplosion blows the crate first, then shatters
 * the body or launches it with random forces.
 */
using UnityEngine;
using System.Collections;

public class EnemyVehicle : EnemyPart 
{
	public EnemyPart crateAccessory;
	public EnemyCrate enemyCrate;
    public ParticleHelper Dirt;
    public ParticleHelper cornParticles;

    public Collider collisionDetector;
	public CrateBackup crateBackupCollider;
	
	private float xImpulse;
	private float yImpulse;
	private float zImpulse;
	
	public float[] xForces = new float[]{400f, 500f, 300f};
	public float[] yForces = new float[]{500f, 600f, 700f, 800f};
	public float zForceMax = 300f;

	
	protected override void ChildSpawnStuff()
	{
		if (crateAccessory != null)
		{
			crateAccessory.OnSpawn();
			// Cached here for ExplodeCrate, which therefore depends on a spawn having happened
			// first.
			enemyCrate = crateAccessory.GetComponent<EnemyCrate>();
			enemyCrate.crateAlreadyExploded = false;
			enemyCrate.bouncesSoFar = 0;
		}
		
		if (crateBackupCollider != null)
		{
			crateBackupCollider.gameObject.active = true;
		}

        if (Dirt)
            Dirt.ActivateAndPlay();


        if (cornParticles)
        {
            // Corn particles start only if the vehicle spawns more than 6 units off centre on z
            // and the last road tile is a corn field.
            if (myTransform.position.z > 6f || myTransform.position.z < -6f)
            {
                if (RoadTileManager.instance.IsLastTileCornField())
                    cornParticles.ActivateAndPlay();
            }
        }
		
		if (collisionDetector != null)
		{
			collisionDetector.enabled = true;
		}
	}
	
	
    /// <summary>
    /// Fades corn particles over 2 s once z lies strictly between -6 and 6.
    /// </summary>
    void Update () {
        if (cornParticles)
        {
            if (myTransform.position.z < 6f)
            {
                if (myTransform.position.z > -6f)
                {
                    if (cornParticles.isPlaying)
                        cornParticles.DeactivateSlow(2.0f);
                }
            }
        }
    }


	void OnCollisionEnter (Collision collision) 
	{
		
		// Once the rider is dying, further hits are ignored, so a crash is handled at most once
		// per death.
		if (enemyObject.isDying)
			return;
				
		if (collision.collider.tag == "EnemyVehicle" || collision.collider.tag == "Enemy")
		{
			EnemyCollider other = collision.collider.gameObject.GetComponent<EnemyCollider>();
			// Enemy-tagged colliders without EnemyCollider are ignored, and so are hits between
			// parts of the same enemy.
			if (other == null)
				return; 
			// A hit from another enemy also kills the rider, unless jumping or at the truck, where
			// only the vehicle crashes.
			if (other.enemyObject != enemyObject && !enemyObject.isJumping && !enemyObject.reachedTruck)
			{
				enemyObject.alreadyCrashedBike = true;
				enemyObject.PlayDeathSequence(GrenadeManager.GrenadeType.None, false, true);
			    CrashVehicle();
			}
			else if (other.enemyObject != enemyObject)
			{
				CrashVehicle();
			}
		}
	}
	
	public void OnJump () 
	{
		SetEnabled (true);
		
		SoundManager.instance.PlaySoundFromResources (enemyObject.sound_tires, audio, false, 1.0f, true);
		ApplyTumble ();
		if (crateAccessory != null)
		{
			if (!crateAccessory.alreadyExploded)
			{
				crateAccessory.ApplyTumble ();
			}
		}
		StartCoroutine (DelayJumpConsequence());
	}
	
	private IEnumerator DelayJumpConsequence()
	{
		// 0.3 s after the jump tumble, the vehicle gets its own crash roll at the jump chance.
		yield return new WaitForSeconds(0.3f);
		CrashVehicle (GameParameters.chanceOfExplodeOnJump);
	}
	
	public void CrashVehicle () 
	{
		CrashVehicle (GameParameters.chanceOfExplodeOnCrash);
	}
	
	/// <summary>
	/// Compared with Random.value in [0,1]: 0 always tumbles, 1 always explodes, and 0.25 explodes
	/// about one time in four.
	/// </summary>
	public void CrashVehicle (float probabilityOfExplosion) 
	{
		if (collisionDetector != null)
		{
			collisionDetector.enabled = false;
		}	

        if (Dirt)
            Dirt.Deactivate();
        if (cornParticles)
            cornParticles.Deactivate();
		
		if (Random.value < probabilityOfExplosion)
		{
			audio.Stop ();
			SoundManager.instance.PlaySoundFromResources (enemyObject.sound_vehicle_explosion, audio, false, 1.0f, true);
			ExplosionManager.instance.ExplodeOne (myTransform.position, GrenadeManager.GrenadeType.TNT.ToString (), 0.3f);
			ApplyExplosion (Vector2.zero, false);
		}
		else
		{
			ApplyTumble ();
			if (crateAccessory != null && !crateAccessory.alreadyExploded)
			{
				crateAccessory.ApplyTumble ();
			}
            audio.Stop();
			if (Random.value < GameParameters.chanceOfExplodeOnTumble)
			{
            
				// Fires 0.8 to 1.5 s later and repeats the effects of an immediate explosion.
				StartCoroutine (DelayedExplosion());
            }
		}
		
		enemyObject.audio.Stop ();
	}
	
	private IEnumerator DelayedExplosion ()
	{
		yield return new WaitForSeconds (RandomUtil.Rnd(0.8f, 1.5f));
        if (Dirt)
            Dirt.Deactivate();
        if (cornParticles)
            cornParticles.Deactivate();
        audio.Stop();
		SoundManager.instance.PlaySoundFromResources (enemyObject.sound_vehicle_explosion, audio, false, 1.0f, true);
		ExplosionManager.instance.ExplodeOne (myTransform.position, GrenadeManager.GrenadeType.TNT.ToString (), 0.3f);
		ApplyExplosion (Vector2.zero, false);
	}
	
	public void ExplodeCrate(bool isDirectHit = false)
	{
		if (crateAccessory != null && !crateAccessory.alreadyExploded)
		{
			enemyCrate.BlowUpCrateDelayed (0f);
		}
	}
	
	public void ApplyExplosion(Vector2 posRelToExplosion, bool blowToCharacter)
	{
        if (Dirt) 
            Dirt.Deactivate();
        if (cornParticles)
            cornParticles.Deactivate();
        if (collisionDetector != null)
		{
			collisionDetector.enabled = false;
		}	
		
		ExplodeCrate(false);
		
		if (modelExploder != null)
		{
			modelExploder.transform.position = myTransform.position;
			modelExploder.transform.rotation = myTransform.rotation;	
			SetEnabled (false);
			modelExploder.Explode();
			return;
		}
		
		SetEnabled (true);
		myTransform.parent = null;
		
		// An x over 0.5 pushes toward +z, otherwise a y below -0.5 pushes toward -z; (0.2, -1)
		// gives -300, and (0, 0) gives 0.
		if (posRelToExplosion.x > 0.5)
		{
			zImpulse = zForceMax;
		}
		else if (posRelToExplosion.y < - 0.5)
		{
			zImpulse = -zForceMax;
		}
		else
		{
			zImpulse = 0;
		}
		
		float xImpulse = RandomUtil.Rnd(xForces);
		float yImpulse = RandomUtil.Rnd(yForces);
		Vector3 impulse = new Vector3 (xImpulse, yImpulse, zImpulse);
		rigidbody.AddForce(impulse, ForceMode.Impulse);
        StartCoroutine(AddTorque(rigidbody, new Vector3(RandomUtil.Rnd(xTorquesExplosion), RandomUtil.Rnd(yTorquesExplosion), RandomUtil.Rnd(zTorquesExplosion))));
    }
	
	/// <summary>
	/// ChildSpawnStuff turns the backup collider on again at the next spawn.
	/// </summary>
	public void Reset () 
	{	
		if (crateBackupCollider != null)
		{
			crateBackupCollider.gameObject.active = false;
		}
	}
}
