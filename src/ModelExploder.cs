/*
 * Breaks a model into physics debris and rebuilds it. Awake makes each child collider that has a
 * rigidbody into a part, stores its parent and local pose, and freezes it; with isJustDebris,
 * parts and renderers start hidden. Explode shows and detaches each part, pushes it with a random
 * impulse scaled by truck speed and adds a delayed torque. It also makes the colliders solid after
 * 0.2 s and calls Reconstruct after timeBeforeCleanup. Reconstruct returns each part to its stored
 * parent and pose.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ModelExploder : MonoBehaviour 
{
	[Serializable]
	public class SerializableModelPart
	{
		public Transform partTransform;
		public Transform origParent;
		public Vector3 localPosition;
		public Quaternion localRotation;
		public Rigidbody rb;
        public Collider col;
    }
    public GameObject nonExplodingModel;
	public Animation animToStop;
	
	public bool isJustDebris = true;
	public List<SerializableModelPart> modelParts = new List<SerializableModelPart>();
    private Renderer[] renderers;
	public float timeBeforeCleanup = 3.5f;
	
	public bool TEST_EXPLOSION;
	
	
	public float maxXForce = 1;
	public float maxYForce = 1;
	public float maxZForce = 1;
    private float minxForce = 5;
	private float[] xForces = { 0.7f,1 };
	private float[] zForces = { -1,-.7f, 0.7f, 1 };
	private float[] yForces = { 0.5f, 0.75f, 1};
	
	public float maxXTorque = 10;
	public float maxYTorque = 10;
	public float maxZTorque = 10;
	private float torquemin = 35;
	
	private void Awake () {
        renderers = GetComponentsInChildren<Renderer>();
		modelParts = new List<SerializableModelPart>();
		foreach (Collider c in GetComponentsInChildren<Collider>())
		{
			Transform partTransform = c.transform;
			// Colliders without a rigidbody are skipped, so their objects are never detached.
			if (partTransform.rigidbody == null)
			{
				continue;
			}
			SerializableModelPart smp = new SerializableModelPart();
			smp.localPosition = partTransform.localPosition;
			smp.localRotation = partTransform.localRotation;
			smp.origParent = partTransform.parent;
			smp.partTransform = partTransform;
			smp.rb = partTransform.gameObject.GetComponent<Rigidbody>();
			smp.rb.isKinematic = true;
			smp.rb.detectCollisions = false;
			smp.col = partTransform.collider;
			if (smp.col != null)
			{
				smp.col.enabled = false;
			}
			modelParts.Add (smp);
			if (isJustDebris)
			{
				partTransform.gameObject.active = false;
			}
		}
		if (isJustDebris)
		{
			foreach (Renderer r in renderers)
			{
				r.enabled = false;
			}
		}
		if (TEST_EXPLOSION)
		{
			// Explodes and rebuilds every 2 s for as long as the object lives.
			StartCoroutine ("test");
		}
	}
	
	private IEnumerator test ()
	{
		while (true)
		{
			yield return new WaitForSeconds(2f);
			Explode ();
			yield return new WaitForSeconds(2f);
			Reconstruct ();
		}
	}
	
	/// <summary>
	/// Freezes the parts and disables their colliders without detaching them, so they move with the
	/// owner.
	/// </summary>
	public void DisableColliders ()
	{
		foreach (SerializableModelPart part in modelParts)
		{
			part.rb.isKinematic = true;
			part.rb.detectCollisions = true;
			if (part.partTransform.collider != null)
			{
				part.partTransform.collider.enabled = false;
			}
		}
	}
	
	public void MakeVisible () 
	{
		foreach (SerializableModelPart part in modelParts)
		{
			part.partTransform.gameObject.active = true;
		}
		foreach (Renderer r in renderers)
		{
			r.enabled = true;
		}
	}
	
	public float Explode () 
	{
		if (animToStop != null)
		{
			animToStop.Stop();
			animToStop.Rewind();
		}
		// Ratio of current to default truck speed; only the x push scales with it.
		float truckSpeedRatio = (float) GameParameters.truckSpeed / Truck.defaultSpeed;
		foreach (Renderer r in renderers)
		{
			r.enabled = true;
		}
		foreach (SerializableModelPart part in modelParts) {
			part.partTransform.gameObject.active = true;
		    if (part.col != null) {
                // Parts start as triggers, so pieces overlapping at detach pass through each other
                // until NonTriggerColliders makes them solid 0.2 s later.
                part.col.isTrigger = true;
                part.col.enabled = true;
		    }
            part.partTransform.parent = null;
			if (part.rb != null) {
			    part.rb.isKinematic = false;
			    part.rb.detectCollisions = true;
                // With max forces of 1, an x pick of 0.7 and a ratio of 1.5, x is 0.7 * 1.5 + 5 =
                // 6.05; y is 0.5, 0.75 or 1, and z is ±0.7 or ±1.
                Vector3 impulse = new Vector3(RandomUtil.Rnd(xForces) * maxXForce * truckSpeedRatio + minxForce, RandomUtil.Rnd(yForces) * maxYForce, RandomUtil.Rnd(zForces) * maxZForce);
                part.rb.AddForce(impulse, ForceMode.Impulse);
                // Coroutines cannot start on an inactive object, so torque, solidifying and
                // cleanup are skipped, and parts stay loose until Reconstruct is called.
                if (gameObject.active)
                {
                    StartCoroutine(AddTorque(part.rb));
                    StartCoroutine(NonTriggerColliders());
                }
			} else {
                Debug.Log("no rigidbody for explosion");
            }
		}
        if (gameObject.active)
        {
            StartCoroutine(CleanupExplosion());
        }
		return timeBeforeCleanup;
	}
	
	private IEnumerator AddTorque (Rigidbody rb)
	{
		yield return new WaitForEndOfFrame();
		Vector3 trq = new Vector3(GetRand(maxXTorque), GetRand(maxYTorque), GetRand(maxZTorque));
		rb.AddTorque(trq);
	}
	
	/// <summary>
	/// Picks a value in [-max, max] and moves it 35 away from zero, so max 10 gives magnitudes of
	/// 35 to 45; -3 becomes -38, and 0 becomes +35.
	/// </summary>
	private float GetRand (float max)
	{
		float x = UnityEngine.Random.Range (-max, max);
		if (x < 0)
		{
			return x - torquemin;
		}
		return x + torquemin;
	}
	
	private IEnumerator NonTriggerColliders()
	{
		yield return new WaitForSeconds(0.2f);
		foreach (SerializableModelPart part in modelParts)
		{
			if (part.col != null)
			{
				part.col.isTrigger = false;
			}
		}
	}
	
	private IEnumerator CleanupExplosion()
	{
		yield return new WaitForSeconds(timeBeforeCleanup);
		Reconstruct();
	}
	
	/// <summary>
	/// Freezes each part back in its stored pose; with isJustDebris, parts and renderers are hidden
	/// again, otherwise they stay visible as the intact model.
	/// </summary>
	public void Reconstruct () 
	{
		if (animToStop != null)
		{
			animToStop.Play();
		}
		foreach (SerializableModelPart part in modelParts)
		{
			part.rb.isKinematic = true;
			if (isJustDebris)
			{
				part.partTransform.gameObject.active = false;
			}
			if (part.partTransform.collider != null)
			{
				part.partTransform.collider.enabled = false;
			}
			part.partTransform.parent = part.origParent;
			part.partTransform.localPosition = part.localPosition;
			part.partTransform.localRotation = part.localRotation;
		}
		if (isJustDebris)
		{
			foreach (Renderer r in renderers)
			{
				r.enabled = false;
			}
		}
    }
	
    public void EnableRenderers()
	{
		foreach (Renderer r in renderers)
		{
			r.enabled = true;
		}
	}
}
