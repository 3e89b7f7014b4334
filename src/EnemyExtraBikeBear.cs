using UnityEngine;
using System.Collections;

/// <summary>
/// Extra rider stacked on a bike bear's head. The riders wait as children of the HatPool; Enemy
/// takes them with HatPool.GetExtraBear, and a knocked-off rider tumbles away and goes back to the
/// pool a few seconds later.
/// </summary>
public class EnemyExtraBikeBear : EnemyCharacter {

	/// <summary>
	/// Local position on the head locator of the bear below.
	/// </summary>
	public Vector3 stackOffset = Vector3.zero;
	public float returnToPoolAfter = 3f;

	private bool isStacked = false;
	private bool isKnockedOff = false;
	private bool hiddenAtStart = false;

	/// <summary>
	/// Sits this rider on the head of the bear below (the driver or the rider under it) and dresses
	/// it in the current outfit. Enemy adds the hat afterwards.
	/// </summary>
	public void Activate (EnemyCharacter below) {
		StopAllCoroutines();
		hiddenAtStart = true;
		isStacked = true;
		isKnockedOff = false;
		alreadyExploded = false;
		enemyObject = below.enemyObject;

		myTransform.parent = below.bearHeadLocater != null ? below.bearHeadLocater : below.transform;
		myTransform.localPosition = stackOffset;
		myTransform.localRotation = Quaternion.identity;

		SetEnabled(true);
		// Rides along without physics until knocked off.
		rigidbody.isKinematic = true;
		isBurning = false;
		PutOnOutfit();
		UpdateDamageState(Enemy.DamageState.HEALTHY);
	}

	/// <summary>
	/// Throws the rider off; it goes back to the HatPool after returnToPoolAfter seconds.
	/// </summary>
	public void KnockOff () {
		if (!isStacked) {
			return;
		}
		isStacked = false;
		isKnockedOff = true;
		DropHat();
		ApplyTumble();
		StartCoroutine(ReturnToPoolDelayed());
	}

	private IEnumerator ReturnToPoolDelayed () {
		yield return new WaitForSeconds(returnToPoolAfter);
		ReturnToPool();
	}

	private void ReturnToPool () {
		isKnockedOff = false;
		isStacked = false;
		isBurning = false;
		ReturnHatToPool();
		SetEnabled(false);
		enemyObject = null;
		myTransform.parent = HatPool.instance.transform;
		myTransform.localPosition = Vector3.zero;
		myTransform.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// Replaces the driver's check: a rider that falls away only returns itself to the pool.
	/// </summary>
	protected override void Update () {
		if (!hiddenAtStart) {
			// Riders waiting in the pool stay hidden and without collisions.
			hiddenAtStart = true;
			if (!isStacked) {
				SetEnabled(false);
			}
		}
		if (isKnockedOff && (myTransform.position.y < -10f || myTransform.position.x < Truck.instance.transform.position.x - 100f)) {
			StopAllCoroutines();
			ReturnToPool();
		}
	}
}
