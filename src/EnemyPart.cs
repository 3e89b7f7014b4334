/*
 * Keeps a detachable enemy piece ready for reuse and throws it off when hit. Awake caches
 * colliders, non-shadow renderers, the transform and an optional EnemyCrate. The first OnSpawn
 * records the parent and local pose, and OnSpawn and OnPutInPool restore them later.
 * ApplyExplosion, AlwaysExplode and ApplyTumble detach the piece and push it with an impulse, plus
 * a torque 0.1 s later, or hand it to the ModelExploders to shatter. alreadyExploded blocks repeat
 * explosions and tumbles until the next OnSpawn clears it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyPart : MonoBehaviour 
{
	/// <summary>
	/// Local pose under useParent, captured once by Init; every respawn and pool return snaps back
	/// to it.
	/// </summary>
	private Vector3 origLoc;
	private Quaternion origRot;
	/// <summary>
	/// Explosions and tumbles set the parent to null, so this field is the only record of where the
	/// piece reattaches.
	/// </summary>
	public Transform useParent;
	public List<Collider> myColliders = new List<Collider>();
	public Transform startWithParent;
	public List<Renderer> myRenderers;
	public Transform myTransform;
	public Animation anim;
	
	public Enemy enemyObject;
	
	public ModelExploder modelExploder;
	public ModelExploder modelExploder2;
	
	public Material materialNoDmg;
	public Material materialSomeDmg;
	public Material materialLotsDmg;
	public Renderer partRenderer;
	
	public Renderer shadowMap;

	public string[] explodeSounds;
	
	protected float critHitDist = 1.0f;
	private int minYImpulse = 700;
	private int maxYImpulse = 1100;
	private int maxImpulse = 400;
	
	protected float[] xTorquesExplosion = new float[] { 10.0f };
	protected float[] yTorquesExplosion = new float[] { -3500.0f, -6000.0f, 3500.0f, 6000.0f};
	protected float[] zTorquesExplosion = new float[] { -2000.0f, -4000.0f, -7000.0f};
	
	protected float[] xTorques = new float[] { -2000.0f, -1500.0f, 1500.0f, 2000.0f};
	protected float[] yTorques = new float [] { 700.0f, -700.0f};
	protected float[] zTorques = new float [] { -3000.0f, -4000.0f };
	 
	public Vector3 tumbleImpulse = new Vector3 (900.0f, 20f, 0f);
    public bool alreadyExploded = false;
	private EnemyCrate crate;

	private void Awake() 
	{
		anim = GetComponentInChildren<Animation>();
		
		myColliders.AddRange (GetComponentsInChildren<Collider>());
		
		myRenderers = new List<Renderer>();
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
		{
			// Renderers whose name contains SHADOW, in any letter case, are left out, so
			// SetEnabled never toggles them.
			if (r.name.ToUpper ().Contains("SHADOW"))
			{
				continue;	
			}
			myRenderers.Add(r);
		}
		
		myTransform = transform;
		crate = GetComponent <EnemyCrate>();
	}
	
    private bool inited;
	private void Init() 
	{
        inited = true;
		if (startWithParent != null)
		{
			useParent = startWithParent;
		}
		else
		{
			useParent = myTransform.parent;
		}
		myTransform.parent = useParent;
		
		origLoc = myTransform.localPosition;
		origRot = myTransform.localRotation;
	}
	
	public void OnSpawn() 
	{
		if (!inited)
		{
			Init ();
		}
		myTransform.parent = useParent;
		myTransform.localPosition = origLoc; 
		myTransform.localRotation = origRot; 
		
		if (anim != null)
		{
			anim.Rewind();
		}
		
		SetEnabled (true);
		
		if (modelExploder != null)
		{
			modelExploder.Reconstruct();
		}
		if (modelExploder2 != null)
		{
			modelExploder2.Reconstruct();
		}
		
		// SetEnabled(true) just made the body non-kinematic; it is frozen again so the spawned
		// piece follows its parent instead of falling.
		rigidbody.isKinematic = true;
		
		ChildSpawnStuff();
        alreadyExploded = false;
		
        if (crate)
        {
            crate.gameObject.SetActiveRecursively (true);
        }
	}
	
	public void UntriggerColliders() 
	{
		foreach (Collider c in myColliders)
		{
			c.isTrigger = false;
		}
	}
	
	protected virtual void ChildSpawnStuff()
	{
	}
	
	protected virtual bool IsEnemyCharacter()
	{
		return false;
	}
	
	public virtual void UpdateDamageState(Enemy.DamageState state) 
	{
		if (partRenderer == null)
		{
			return;
		}
	}

	/// <summary>
	/// Hides and freezes the piece and returns it to its original parent and pose; alreadyExploded
	/// stays set until OnSpawn clears it.
	/// </summary>
	public void OnPutInPool () 
	{
		if (modelExploder != null)
		{
			modelExploder.Reconstruct ();
		}
		if (modelExploder2 != null)
		{
			modelExploder2.Reconstruct ();
		}
		SetEnabled (false);
		
		myTransform.parent = useParent;
		myTransform.localPosition = origLoc;
		myTransform.localRotation = origRot;
		
	}
	
	/// <summary>
	/// Colliders, renderers and physics switch together: on means visible, collidable and
	/// simulated, off means hidden and kinematic.
	/// </summary>
	protected void SetEnabled (bool on) 
	{
		foreach (Collider c in myColliders)
		{
			c.enabled = on;
		}
		rigidbody.isKinematic	= !on;
		foreach (Renderer r in myRenderers)
		{
			r.enabled = on;
		}
	}
	
	
     
	public void ApplyExplosion(Vector2 posRelToExplosion, bool blowToCharacter)
	{
        if (alreadyExploded)
			return;
        alreadyExploded = true;
        if (crate != null)
        {
            crate.DropWeapon();
        }
		SoundManager.instance.PlaySoundFromResources(explodeSounds, audio, true, 1f, true, false, 1f);
		// A crit hit needs both offsets under critHitDist, e.g. (0.5, -0.8); with an exploder
		// present, the piece is hidden and shattered instead of launched.
		if (modelExploder != null && (Mathf.Abs(posRelToExplosion.x) < critHitDist && Mathf.Abs(posRelToExplosion.y) < critHitDist)) 
		{
			SetEnabled (false);
			modelExploder.Explode();
			if (modelExploder2 != null)
			{
				modelExploder2.Explode();
			}
			return;
		}
		
		SetEnabled (true);
		
		myTransform.parent = null;
		
		// A zero offset becomes -10, so the 1/|offset| terms below never divide by zero.
		if (posRelToExplosion.x == 0)
		{
			posRelToExplosion.x = -10;
		}
		if (posRelToExplosion.y == 0)
		{
			posRelToExplosion.y = -10;
		}
		
		
		// For an offset of (2, 0), y becomes -10 and normalized x is about 0.196, so x is 400 *
		// 0.707 * 0.196, about 55, and z is about -124.
		float xImpulse = maxImpulse * Mathf.Sqrt ((1.0f/Mathf.Abs (posRelToExplosion.x))) * posRelToExplosion.normalized.x;
		
		// The int overload of Range excludes the maximum, so the upward push is 700 to 1099.
		float yImpulse = UnityEngine.Random.Range (minYImpulse, maxYImpulse);
		
		float zImpulse = maxImpulse * Mathf.Sqrt ((1.0f/Mathf.Abs (posRelToExplosion.y))) * posRelToExplosion.normalized.y;
		
		// The fixed x and y replace the computed ones, but z keeps its value.
		if (blowToCharacter)
		{
			xImpulse = 1000;
			yImpulse = 800;
		}
		
		Vector3 impulse = new Vector3 (xImpulse, yImpulse, zImpulse);
		rigidbody.AddForce(impulse, ForceMode.Impulse);
		StartCoroutine (AddTorque (rigidbody, new Vector3 (RandomUtil.Rnd(xTorquesExplosion),RandomUtil.Rnd(yTorquesExplosion),RandomUtil.Rnd(zTorquesExplosion))));
	}
	
	/// <summary>
	/// Ignores alreadyExploded and distance: with an exploder it shatters at pos, otherwise it
	/// launches with a fixed x of 200 and z of 80.
	/// </summary>
	public void AlwaysExplode(Vector3 pos)
	{

        alreadyExploded = true;
		SoundManager.instance.PlaySoundFromResources(explodeSounds, audio, true, 1f, true, false, 1f);
		if (modelExploder != null) 
		{
			SetEnabled (false);
			modelExploder.transform.position = pos;
			modelExploder.Explode();
			if (modelExploder2 != null)
			{
				modelExploder2.transform.position = pos;
				modelExploder2.Explode();
			}
			return;
		}
		
		SetEnabled (true);
		
		myTransform.parent = null;
		
		float xImpulse = maxImpulse * 0.5f;
		
		float yImpulse = UnityEngine.Random.Range (minYImpulse, maxYImpulse);
		
		float zImpulse = maxImpulse * 0.2f;

		Vector3 impulse = new Vector3 (xImpulse, yImpulse, zImpulse);
		rigidbody.AddForce(impulse, ForceMode.Impulse);
		StartCoroutine (AddTorque (rigidbody, new Vector3 (RandomUtil.Rnd(xTorquesExplosion),RandomUtil.Rnd(yTorquesExplosion),RandomUtil.Rnd(zTorquesExplosion))));
	}
	
	public void ApplyTumble () 
	{
		ApplyTumble (tumbleImpulse, new Vector3(RandomUtil.Rnd(xTorques), RandomUtil.Rnd(yTorques), RandomUtil.Rnd(zTorques)));
	}
	
	public void ApplyTumble (Vector3 tumbleForce)
	{
		ApplyTumble (tumbleForce, new Vector3(RandomUtil.Rnd(xTorques), RandomUtil.Rnd(yTorques), RandomUtil.Rnd(zTorques)));
	}
	
	public void ApplyTumble (Vector3 tumbleForce, Vector3 tumbleTorque)
	{
        if (alreadyExploded)
			return;
		myTransform.parent = null;
		SetEnabled (true);
		if (modelExploder != null)
        {
		   modelExploder.DisableColliders();
        }
		rigidbody.AddForce(tumbleForce, ForceMode.Impulse);
		StartCoroutine (AddTorque (rigidbody, tumbleTorque));
    }
    
	/// <summary>
	/// Waits 0.1 s so the impulse acts first, then applies 1000 times the vector; a z pick of -2000
	/// becomes -2,000,000.
	/// </summary>
	public IEnumerator AddTorque (Rigidbody rbToTumble, Vector3 tumbleTorque)
	{
		yield return new WaitForSeconds(0.1f);
		rbToTumble.AddTorque(tumbleTorque*1000);
	}
	
	/// <summary>
	/// Unlike the tumble methods, this ignores alreadyExploded and neither detaches nor enables the
	/// piece.
	/// </summary>
	public void ApplyForce(Vector3 tumbleForce)
	{
		rigidbody.AddForce(tumbleForce, ForceMode.Impulse);
	}
}
