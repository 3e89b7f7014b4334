/*
 * Links a hit area to its Target, which Start finds, if none is assigned, by climbing the parent
 * chain to the nearest ancestor that has one; hits are forwarded to Target.WasHit.
 */
using UnityEngine;

public class TargetHitPoint : MonoBehaviour
{
    public bool isInjuryOnly;
    public bool isHead = true;
    public Target belongsTo;

    public bool isDeathAndFail;

    void Start () {
        if (belongsTo == null) {
            // find character from this object's parents hierarchy
            for(Transform tr = transform.parent;
                tr != null && belongsTo == null;
                tr = tr.parent) {
                if (belongsTo == null) {
                    belongsTo = tr.GetComponent<Target>();
                }
            }
        }
    }

    void IsHit()
    {
        // Marks the owner's death as unacceptable, then passes 1000 damage instead of the default
        // 1.
        if (isDeathAndFail) {
            belongsTo.acceptableDeath = false;
            ObjectBroker.Get<KittensGameController>().killedInnocentMsg = string.Empty; // flag this so YOU KILLED MESSAGE not declared
            belongsTo.WasHit(this, 1000);
        } else {
            belongsTo.WasHit(this);
        }
    }
}
