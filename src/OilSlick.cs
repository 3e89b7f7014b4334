/*
 * Reacts to an enemy collider entering the slick, unless that enemy is already swerving on oil or
 * off-road. With probability GameParameters.oilSlickDeathProb the enemy starts the napalm swerve
 * coroutine. Otherwise it swerves and lives at a reduced speed, which ResetSlippingTag later
 * restores.
 */
using UnityEngine;
using System.Collections;

public class OilSlick : MonoBehaviour {

    void OnTriggerEnter(Collider col)
    {
        if (col.tag.Contains("Enemy"))
        {
            EnemyCollider collider = col.gameObject.GetComponent<EnemyCollider>();
            if (collider != null && !collider.enemyObject.swervingOnOil && !collider.enemyObject.isSwervingOffRoad)
            {

                if (UnityEngine.Random.value < GameParameters.oilSlickDeathProb)
                {
                    collider.enemyObject.swervingOnOil = true;
                    StartCoroutine(collider.enemyObject.SwerveOnNapalm(false));
                }
                else
                {
                    float origSpeed = collider.enemyObject.speed;
                    // The speed is held at 0.95 and the original is saved, so ResetSlippingTag can
                    // restore it after 1 s.
                    collider.enemyObject.speed = 0.95f;
                    collider.enemyObject.swervingOnOil = true;
                    collider.enemyObject.SwerveAndLive(GrenadeManager.GrenadeType.None, false);
                    StartCoroutine(ResetSlippingTag(collider.enemyObject, origSpeed));
                }
            }
        }
    }

    IEnumerator ResetSlippingTag(Enemy enemy, float origSpeed)
    {
        yield return new WaitForSeconds(1f);
        enemy.speed = origSpeed;
        yield return new WaitForSeconds(4f);
        // The flag clears 5 s after entry, so the same enemy can slip again only after that.
        enemy.swervingOnOil = false;
    }

}
