/*
 * Passes hits on this part to the active CoinGoblin and bounces grenades off it. Explosion and
 * non-exploding hits go to CoinGoblin.activeInstance whenever one exists; a driver part also plays
 * the damage animation, for explosions only when within 2 units horizontally. Trigger contacts
 * push eligible grenades away once each, and the first contact also reports the grenade as a
 * non-exploding hit.
 */
using UnityEngine;

public class RhinoCollider : MonoBehaviour
{
	public bool isDriver;
	public bool shouldDeflectGrenade;
	public float xForceToGrenade = 6.5f;
	public float yForceToGrenade = 4.0f;

	public void EnemyHitByNonExploding(Grenade.NonExplosionInfo nonExplodeInfo)
	{
		if (isDriver && CoinGoblin.activeInstance) 
		{
			CoinGoblin.activeInstance.PlayDamageAnim(); 
		}
		if (CoinGoblin.activeInstance) 
			CoinGoblin.activeInstance.EnemyHitByNonExploding(nonExplodeInfo.grenade);
	}
	public void ApplyDamageFromExplosion(Grenade.ExplosionInfo explosionInfo)
	{
		if (isDriver)
		{
			// Uses the explosion's x and z with this object's own y, so the distance is measured
			// in the horizontal plane only.
			Vector3 pos = new Vector3();
			pos.x = explosionInfo.x;
			pos.y = transform.position.y;
			pos.z = explosionInfo.z;
		
			if ((VectorUtil.CloserThan(pos, transform.position, 2.0f)) && CoinGoblin.activeInstance)
			{
				CoinGoblin.activeInstance.PlayDamageAnim(); 
			}
		}
		
		if (CoinGoblin.activeInstance) 
			CoinGoblin.activeInstance.ApplyDamageFromExplosion(explosionInfo);
	}
	void OnTriggerEnter(Collider col)
	{
		Grenade grenade = ApplyForce(col);
		if (grenade != null && CoinGoblin.activeInstance)
			CoinGoblin.activeInstance.EnemyHitByNonExploding(grenade);
	}

	void OnTriggerStay(Collider col)
	{
		// Repeats the check while a grenade stays inside; deflectForceApplied still limits each
		// grenade to one push.
		ApplyForce(col);
	}
	
	private Grenade ApplyForce(Collider col)
	{
		// Needs deflection on, the Grenade tag, a rigidbody and a grenade not yet pushed; the flag
		// is set before the bounce test, so a grenade that does not bounce is still marked.
		if (shouldDeflectGrenade && col.CompareTag("Grenade") && col.rigidbody != null && !col.gameObject.GetComponent<Grenade>().deflectForceApplied)
		{
			Grenade grenade = col.gameObject.GetComponent<Grenade>();
			grenade.deflectForceApplied = true;
			grenade.PlayHitSound();

			if (grenade.shouldBounceOfBikes)
			{
				// Rocks get a fixed smaller impulse, other grenades the component's forces; the
				// sideways part goes left or right at random, e.g. 1.5 to 2.5 units either way for
				// rocks.
				if (grenade.weaponType == GrenadeManager.GrenadeType.Rock)
					grenade.rigidbody.AddForce(3.5f, 2.5f, (Random.value < 0.5f ? RandomUtil.Rnd(-2.5f, -1.5f) : RandomUtil.Rnd(1.5f, 2.5f)), ForceMode.Impulse);
				else
					col.rigidbody.AddForce(xForceToGrenade, yForceToGrenade, (Random.value < 0.5f ? RandomUtil.Rnd(-4.0f, -3.0f) : RandomUtil.Rnd(3.0f, 4.0f)), ForceMode.Impulse);

				// Only a bounced grenade is returned, so OnTriggerEnter reports only grenades that
				// were pushed.
				return grenade;
			}
		}
		return null;
	}

}
