/*
 * Turns hits on an enemy's colliders into outcomes on its Enemy: non-exploding weapons against a
 * bear, weapons against its vehicle, and trigger contact with goblins, other enemies and grenades.
 * A grenade is deflected only once, guarded by its deflectForceApplied flag. The trigger path also
 * plays the hit sound and applies vehicle damage, while a plain collision only deflects.
 */
using UnityEngine;

public class EnemyCollider : MonoBehaviour {
    public bool isVehicle;

    public Enemy enemyObject;
    public bool isFaceCollider;
    private int numFramesInsideRhino = 0;

    public void EnemyHitByNonExploding(Grenade.NonExplosionInfo nonExplodeInfo) {
        //rock, bale, all...
        if (enemyObject.isDying) {
            return;
        }
        enemyObject.hitsSoFar++;

        //this is the hit for default weapon
        //everything else counts as one full hit at least
        int dmg = (int)GameParameters.bearStartHealth / (int)GameParameters.hitsToKillBear;
        if (!enemyObject.isJumping && !enemyObject.reachedTruck) {
            // Bales kill outright while the bear is on the ground and still chasing.
            if (nonExplodeInfo.grenadeType == GrenadeManager.GrenadeType.Haybale || nonExplodeInfo.grenadeType == GrenadeManager.GrenadeType.FlameBale) {
                enemyObject.ApplySimpleDamage(nonExplodeInfo.grenadeType, 100, false);
                MissionManager.Singleton.BroadcastMessage("OnDestroyedWith", nonExplodeInfo.grenadeType, SendMessageOptions.DontRequireReceiver);
                return;
            } else if (nonExplodeInfo.grenadeType == GrenadeManager.GrenadeType.Rock && UnityEngine.Random.value < 0.9f) {
                foreach (ContactPoint contact in nonExplodeInfo.contacts) {
                    if (contact.otherCollider == enemyObject.headCollider) {
                        //Wow, it's a headshot!
                        enemyObject.HitByNonExploding(nonExplodeInfo.grenadeType);
                        return;
                    }
                }
            } else if (nonExplodeInfo.grenadeType == GrenadeManager.GrenadeType.Rock && UnityEngine.Random.value < 0.5f) {
                enemyObject.SwerveAndLive(nonExplodeInfo.grenadeType, true);
            } else if (nonExplodeInfo.grenadeType == GrenadeManager.GrenadeType.Darts) {
                // Stacked-bear colliders swerve and take damage. Others put the bear to sleep and
                // take none.
                if (this is EnemyColliderStack) {
                    enemyObject.SwerveAndLive(nonExplodeInfo.grenadeType, true);
                } else {
                    enemyObject.StartCoroutine("SleepAndSwerve");
                    return;
                }
            }
        } else if (enemyObject.isJumping && !enemyObject.reachedTruck && nonExplodeInfo.grenadeType != GrenadeManager.GrenadeType.Rock) {
            // Hit while jumping, so die no matter what
            enemyObject.ApplySimpleDamage(nonExplodeInfo.grenadeType, 100, false);
            MissionManager.Singleton.BroadcastMessage("OnDestroyedWith", nonExplodeInfo.grenadeType, SendMessageOptions.DontRequireReceiver);
            return;
        }

        if (enemyObject.hitsSoFar >= GameParameters.hitsToKillBear) {
            dmg = 100;
        }

        // The mission is told only when this hit takes health to zero or below.
        if (enemyObject.ApplySimpleDamage(nonExplodeInfo.grenadeType, dmg) <= 0) {
            MissionManager.Singleton.BroadcastMessage("OnDestroyedWith", nonExplodeInfo.grenadeType, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void VehicleHitByNonExploding(Grenade grenade) {
        // Upgraded bales always trip the vehicle. Basic bales trip it with baleVehicleDeathProb
        // and otherwise make it swerve.
        if ((grenade.weaponType == GrenadeManager.GrenadeType.Haybale || grenade.weaponType == GrenadeManager.GrenadeType.FlameBale) && grenade.UpgradeLevel >= 1f) {
            enemyObject.HaybaleTripDeath(grenade.weaponType);
            return;
        }
        //swerve if not bale
        if (grenade.weaponType == GrenadeManager.GrenadeType.Haybale || grenade.weaponType == GrenadeManager.GrenadeType.FlameBale) {
            if (UnityEngine.Random.value < GameParameters.baleVehicleDeathProb) {
                enemyObject.HaybaleTripDeath(grenade.weaponType);
            } else {
                enemyObject.SwerveAndLive(grenade.weaponType, false);
            }
        } else if (grenade.weaponType == GrenadeManager.GrenadeType.Rock || grenade.weaponType == GrenadeManager.GrenadeType.Plunger) {
            // One point more than the base bear damage: 100 / 3 + 1 = 34, so three hits take 102.
            // A surviving vehicle swerves only for plungers, and other weapon types do nothing
            // here.
            int dmg = (int)GameParameters.bearStartHealth / (int)GameParameters.hitsToKillBear + 1;

            if (enemyObject.ApplySimpleDamage(grenade.weaponType, dmg) <= 0) {
                MissionManager.Singleton.BroadcastMessage("OnDestroyedWith", grenade.weaponType, SendMessageOptions.DontRequireReceiver);
            } else if (grenade.weaponType == GrenadeManager.GrenadeType.Plunger) {
                enemyObject.SwerveAndLive(grenade.weaponType, false);
            }
        }
    }

    #region Enemy Goblin Collision

    void OnTriggerEnter(Collider col) {
        // Tags are matched by substring, so any tag containing Goblin, Enemy or Grenade counts.
        if (col.tag.Contains("Goblin")) {
            numFramesInsideRhino = 0;
            enemyObject.CheckForCollisions(col.transform);
        } else if (col.tag.Contains("Enemy")) {
            EnemyCollider enemyAnEnemy = col.GetComponent<EnemyCollider>();
            if (enemyAnEnemy != null) {
                Enemy enemyAnEnemyObject = enemyAnEnemy.enemyObject;
                // Enemies are told apart by GameObject name, so two enemies that share a name
                // never check each other.
                if (enemyAnEnemyObject != null && enemyObject != null && enemyAnEnemyObject.name != enemyObject.name) { // Avoid self-collision
                    enemyObject.CheckForCollisions(col.transform);
                }
            }
        } else if (col.tag.Contains("Grenade")) {
            if (col.rigidbody != null && !col.gameObject.GetComponent<Grenade>().deflectForceApplied) {
                Grenade g = col.gameObject.GetComponent<Grenade>();
                g.PlayHitSound();
                DeflectGrenade(g);
                VehicleHitByNonExploding(g);
            }
        }
    }
    void OnCollisionEnter(Collision collision) {
        if (collision.collider.CompareTag("Grenade")) {
            if (collision.collider.rigidbody != null && !collision.gameObject.GetComponent<Grenade>().deflectForceApplied) {
                DeflectGrenade(collision.gameObject.GetComponent<Grenade>());
            }
        }
    }

    private void DeflectGrenade(Grenade g) {
        // The flag is set first, so the trigger and collision callbacks act once per grenade. Only
        // grenades marked to bounce off bikes move. Rocks get the smaller impulse, and the
        // sideways part is always nonzero, to either side. Half of the bounced grenades make the
        // enemy swerve without a hit animation.
        g.deflectForceApplied = true;
        if (g.shouldBounceOfBikes) {
            if (g.weaponType == GrenadeManager.GrenadeType.Rock) {
                g.rigidbody.AddForce(4.5f, 2.5f, RandomUtil.Rnd(new float[] { -2.5f, -1.5f, 1.5f, 2.5f }), ForceMode.Impulse);
            } else {
                g.rigidbody.AddForce(11.5f, 4.5f, RandomUtil.Rnd(new float[] { -3.5f, -2.5f, 2.5f, 3.5f }), ForceMode.Impulse);
            }

            if (UnityEngine.Random.value < 0.5f) {
                enemyObject.SwerveAndLiveNoHitAnim(g.weaponType, true);
            }
        }
    }
    #endregion

    public void DoPlungerFaceDeath(Transform plungerTransform) {


        // The coroutine runs on this collider, so it stops if this component's GameObject is
        // deactivated or destroyed.
        StartCoroutine(enemyObject.DoPlungerFaceDeath(plungerTransform));
    }
}
