/*
 * Runs the life cycle of one pooled drop item. Spawn attaches it to the truck at a given position
 * and scale, and shows it. DropWithForces or DropWithScript then plays a drop animation.
 * DropWithForces hands the item to physics and pushes it; DropWithScript tweens it upward. Both
 * paths then play the despawn particles, hide the mesh and hand the item back with
 * CoinManager.instance.CollectDropItem. Inactivate parks the item under CoinManager, with physics
 * and rendering switched off.
 */
using UnityEngine;
using System.Collections;

public class GameDropItem : MonoBehaviour {

	public CoinManager.DropItemType key;

	public Renderer mainObjRenderer;
	public ParticleSystem despawnParticles;

	private Transform myTransform;

	/// <summary>
	/// Seconds from the push to the start of the physics-driven despawn. PlayDropWithForce starts
	/// the particles 0.3 s before this ends, at 1.7 s.
	/// </summary>
	private float dropPlayTime = 2.0f;
	private float nonGravityDropPlayTime = 1.0f;

	/// <summary>
	/// One value from each array is chosen per drop through RandomUtil.Rnd. The x force is fixed.
	/// </summary>
	private float[] yForces = {5.0f, 6.0f, 7.0f, 8.0f, 9.0f};
	private float[] zForces = {-0.5f, -0.2f, 0.0f, 0.2f, 0.5f};
	private float xForce = 20;

	void Awake () {
		myTransform = transform;
	}

	public void Inactivate() {
		if (rigidbody != null) {
			rigidbody.isKinematic = true;
		}
		if (collider != null) {
			collider.enabled = false;
		}
		if (mainObjRenderer != null) {
			mainObjRenderer.enabled = false;
		}
		// The item is reparented under the manager before it is deactivated, so pooled items
		// collect there and not under the truck.
		myTransform.parent = CoinManager.instance.transform;
		gameObject.SetActiveRecursively(false);
	}

	public void DropWithForces() {
		if (despawnParticles != null) {
			// Physics drops use bigger despawn particles (0.8) than scripted drops (0.4).
			despawnParticles.startSize = 0.8f;
		}
		StartCoroutine(PlayDropWithForce());
	}

	public void DropWithScript() {
		if (despawnParticles != null) {
			despawnParticles.startSize = 0.4f;
		}
		StartCoroutine(PlayDropWithScript());
	}

	private IEnumerator PlayDropWithScript() {
		// The particles start 0.3 s before the 1 s tween finishes, at 0.7 s. The mesh is hidden
		// when the tween ends. The item is collected after the particle duration plus 0.2 s.
		yield return new WaitForSeconds(PlayDropRoutine() - 0.3f);
		float despawnTime = PlayDespawnParticles();
		yield return new WaitForSeconds(0.3f);
		if (mainObjRenderer != null) {
			mainObjRenderer.enabled = false;
		}
		yield return new WaitForSeconds(despawnTime);
		yield return new WaitForSeconds(0.2f);
		CoinManager.instance.CollectDropItem(this);
	}

	private IEnumerator PlayDropWithForce() {
		ApplyDropForce();
		yield return new WaitForSeconds(dropPlayTime - 0.3f);
		float despawnTime = PlayDespawnParticles();
		yield return new WaitForSeconds(0.3f);
		if (mainObjRenderer != null) {
			mainObjRenderer.enabled = false;
		}
		yield return new WaitForSeconds(despawnTime);
		yield return new WaitForSeconds(0.2f);
		CoinManager.instance.CollectDropItem(this);
	}

	public float ApplyDropForce() {
		// Unparenting lets the rigidbody move in world space, free of the truck.
		myTransform.parent = null;
		collider.enabled = true;
		rigidbody.isKinematic = false;
		Vector3 force = new Vector3(xForce, RandomUtil.Rnd(yForces), RandomUtil.Rnd(zForces));
		// A random delay of 0 to 0.3 s is shared by the force and torque coroutines, so drops
		// spawned together don't move in lockstep.
		float delay = Random.value * 0.3f;
		StartCoroutine(AddForce(force, delay));
		StartCoroutine(AddTorque(delay));
		return dropPlayTime;
	}

	public void Spawn(float scale, Vector3 pos) {
		myTransform.parent = Truck.instance.gameObject.transform;
		myTransform.localScale = new Vector3(scale, scale, scale);
		myTransform.position = pos;
		// The rotation is reset so a reused item doesn't keep the 270° turn left by a scripted
		// drop.
		myTransform.localEulerAngles = new Vector3(0, 0, 0);

		gameObject.SetActiveRecursively(true);
		if (mainObjRenderer != null) {
			mainObjRenderer.enabled = true;
		}
	}

	/// <summary>
	/// Returns how long the caller should wait for the particles to finish, or 0 if none are
	/// assigned.
	/// </summary>
	public float PlayDespawnParticles() {
		if (despawnParticles != null) {
			despawnParticles.Play();
			return despawnParticles.duration;
		} else {
			return 0.0f;
		}
	}
	
	private IEnumerator AddForce(Vector3 force, float delay) {
		yield return new WaitForSeconds(delay);
		rigidbody.AddForce(force, ForceMode.Impulse);
	}

	private IEnumerator AddTorque(float delay) {
		yield return new WaitForSeconds(delay);
		// Waits one more frame, so the torque is applied on the frame after the impulse.
		yield return null;
		// With int arguments, Random.Range(-5,5) yields -5 to 4. The z torque is always 5.
		rigidbody.AddTorque(new Vector3(Random.Range(-5,5), Random.Range(-5,5), 5));
	}

	public float PlayDropRoutine() {
		// Tweens the item 2.2 units up from its local position while it turns to 270° about y,
		// with no physics. Returns the tween length so the caller can time the despawn.
		Go.to(myTransform, nonGravityDropPlayTime, new TweenConfig().localPosition(myTransform.localPosition + new Vector3(0, 2.2f,0), false).localRotation(new Vector3(0, 270, 0), false));

		return nonGravityDropPlayTime;
	}
}
