/*
 * Marker subtype: dart hits on it swerve rather than sleep.
 */
using UnityEngine;

public class EnemyColliderStack : EnemyCollider {
}
