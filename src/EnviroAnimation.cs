/*
 * Drives a scenery prop that reacts once to a bullet, to a collision with another tagged prop, or
 * to a nearby explosion; whichever comes first sets alreadyPlayed, and later ones are ignored. A
 * reaction may play the prop's Animation through the PlayAnimation coroutine and may call
 * DoExplosion, which can chain into other props through HitByExplosion. Start must run before
 * DoExplosion or the end of PlayAnimation, since it fills controller and the child collider and
 * renderer lists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnviroAnimation : MonoBehaviour 
{
	public enum EnviroType { OTHER, CAGE, CAR, NONE};
	public EnviroType type = EnviroType.OTHER;

	public Animation anim;

	public bool killTargetOnHit = true; //Some Enviro Animations don't need to trigger a "KillTarget()." (IE:  If proper sniper shot..., oops, don't need the fancy animation, may still need alternative content though)
	/// <summary>
	/// When set, PlayAnimation reports a miss to the controller one second after the clip ends and
	/// the colliders are switched off.
	/// </summary>
	public bool noKillMeansFailure = false;
	public bool animTriggersOnBullet = true;
	public bool animatesOnExplosion = true;

	public string explosionSoundPath = "Sounds/Game/explosion2";
	public string startAnimSoundPath = string.Empty;
	public string endAnimSoundPath = string.Empty;
	public string hitEnviroSoundPath = string.Empty;
	public string hitByBulletSoundPath = string.Empty;

	public float explosionRadius = 0.0f; //How far the explosion will be felt, may be used if we don't wantts to be in the player's FOV, or snap a headshot from explosions if we don't feel it's cool.
	public Transform explosionCenter = null; //The center where the explosion should occur, if the asset has the center somewhere unique from the overall transform.
	/// <summary>
	/// These three flags pick which trigger (IsHit, OnTriggerEnter, HitByExplosion) also calls
	/// DoExplosion.
	/// </summary>
	public bool explodesOnShot = false;
	public bool explodesOnCollision = false;
	public bool explodesOnExplosion = false;
	public ParticleHelper explosionEffect = null;
	public float explosionVolume = 1.0f;
	public float volStart = 1.0f;
	public float volHit = 1.0f;
	public float volBullet = 1.0f;
	
	/// <summary>
	/// PlayHitSound plays only when the object it is given is this one; any other object is
	/// ignored.
	/// </summary>
	public GameObject otherEnvObjToTriggerHitSound;

	/// <summary>
	/// Makes every later IsHit, OnTriggerEnter and HitByExplosion a no-op, so PlayAnimation runs at
	/// most once.
	/// </summary>
	private bool alreadyPlayed = false;
	/// <summary>
	/// Kept apart from alreadyPlayed, so the hit sound plays once even when the other prop started
	/// the contact.
	/// </summary>
	private bool alreadyPlayedHitSound = false;
	private Collider[] childColliders;
	private List<Renderer> childRenderers = new List<Renderer>();
	
	private KittensGameController controller = null;

	/// <summary>
	/// Looks for the Animation on this object, then on its parent, and only warns if neither has
	/// one; PlayAnimation then does nothing.
	/// </summary>
	void Start()
	{
		if (anim == null)
		{
			anim = GetComponent<Animation>();
		}
		
		if(anim == null && transform.parent != null)
		{
			anim = transform.parent.gameObject.GetComponent<Animation>();
		}
		
		if(anim == null)
		{
			Debug.LogWarning("May Need animation component for EnviroAnimation " + name);
		}
		
		childRenderers.AddRange( GetComponentsInChildren<Renderer>() );
		// If this object has no Renderer this adds a null entry, which the if(rend) check in
		// DoExplosion skips.
		childRenderers.Add( GetComponent<Renderer>() );
		
		childColliders = GetComponentsInChildren<Collider>();
		
		controller = ObjectBroker.Get<KittensGameController>();
		if(controller != null)
		{
			controller.enviroAnimations.Add(this);
		}
	}
	
	/// <summary>
	/// Only a collider tagged EnviroElement counts; each side then plays its hit sound only if it
	/// names the other as otherEnvObjToTriggerHitSound.
	/// </summary>
	public void OnTriggerEnter(Collider other)
	{
		if(other.CompareTag("EnviroElement"))
		{	
			if(alreadyPlayed == false)
			{
				EnviroAnimation x = other.gameObject.GetComponent<EnviroAnimation>();
				if(x != null)
				{
					x.PlayHitSound(gameObject);
				}
				
				PlayHitSound(other.gameObject);
				
				alreadyPlayed = true;
				StartCoroutine( PlayAnimation() );

				if(explodesOnCollision)
				{
					DoExplosion();
				}
			}
		}
	}

	public void PlayHitSound(GameObject otherGameObject)
	{
		if(
			alreadyPlayedHitSound == true ||
			otherEnvObjToTriggerHitSound!= otherGameObject
		)
			return;

		alreadyPlayedHitSound = true;

		if(!string.IsNullOrEmpty(hitEnviroSoundPath))
			SoundManager.instance.PlaySoundFromResources(hitEnviroSoundPath, false, volHit);
	}

	/// <summary>
	/// Reached through EnviroCollider.IsHit; when the bullet starts the animation it also brings
	/// out the Gun's scope.
	/// </summary>
	public void IsHit()
	{
		if(alreadyPlayed == true)
			return;

		alreadyPlayed = true;
		
		if(animTriggersOnBullet)
		{
			StartCoroutine( PlayAnimation() );
			ObjectBroker.Get<Gun>().BringOutScope(true);
		}
		
		if(explodesOnShot)
		{
			DoExplosion();
		}

		// This sound plays on the first hit even when both animTriggersOnBullet and explodesOnShot
		// are false.
		if(!string.IsNullOrEmpty(hitByBulletSoundPath))
			SoundManager.instance.PlaySoundFromResources(hitByBulletSoundPath, false, volBullet);
	}
	
	/// <summary>
	/// Does not check alreadyPlayed, so callers decide whether it runs; it hides the renderers but
	/// leaves the object active, so the coroutine and colliders keep working.
	/// </summary>
	public void DoExplosion()
	{
		if(explosionEffect != null)
		{
			explosionEffect.ActivateAndPlay(null, 20);
		}
		
		SoundManager.instance.PlaySoundFromResources(explosionSoundPath, false, explosionVolume);
		
		
		if(explosionRadius > 0.0f)
		{
			// Example: radius 5 with explosionCenter null reaches every collider within 5 units of
			// this transform, including this prop's own, whose HitByExplosion returns early when
			// the explosion came from one of its own triggers.
			Collider[] colliders = Physics.OverlapSphere( explosionCenter == null ? transform.position : explosionCenter.position, explosionRadius);
			foreach(var col in colliders)
			{
				// DontRequireReceiver lets objects with no HitByExplosion method be skipped
				// silently.
				col.gameObject.SendMessage("HitByExplosion", SendMessageOptions.DontRequireReceiver);
			}
		}
		
		controller.GunShotHeard();
		
		foreach(Renderer rend in childRenderers)
		{
			if(rend)
				rend.enabled = false;
		}
	}

	public void HitByExplosion()
	{
		if(alreadyPlayed == true)
			return;

		alreadyPlayed = true;
		
		if(animatesOnExplosion)
		{
			StartCoroutine( PlayAnimation() );
		}
		
		if(explodesOnExplosion)
		{
			DoExplosion();
		}
	}
	
	/// <summary>
	/// Timeline for a 2 second clip: start sound and Play at 0, end sound at 2 s, colliders off at
	/// 2.25 s, and with noKillMeansFailure the miss report at 3.25 s. The end sound reuses
	/// volStart.
	/// </summary>
	IEnumerator PlayAnimation()
	{
		if(anim != null)
		{
			if(!string.IsNullOrEmpty(startAnimSoundPath))
				SoundManager.instance.PlaySoundFromResources(startAnimSoundPath, false, volStart);
			
			anim.Play();
			
			if(anim.clip != null)
			{
				float length = anim.clip.length;
				yield return new WaitForSeconds(length);

				if(!string.IsNullOrEmpty(endAnimSoundPath))
					SoundManager.instance.PlaySoundFromResources(endAnimSoundPath, false, volStart);

				yield return new WaitForSeconds(0.25f);

				// Once disabled, the colliders no longer take raycasts or fire trigger events.
				foreach(Collider c in childColliders)
				{
					c.enabled = false;
				}
				
				if(noKillMeansFailure)
				{
					yield return new WaitForSeconds(1.0f);
					controller.ReportEnviroMissed();
				}
			}
			else
			{
				// With no clip nothing after Play runs: no end sound, colliders stay on and no
				// miss is reported.
				Debug.LogError("anim.clip on " + anim.name + " is null: " + (anim.clip == null));
			}
		}
	}

}
