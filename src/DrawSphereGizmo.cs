/*
 * Draws a yellow sphere of radius 0.5 at the object's position as an editor gizmo.
 */
using UnityEngine;

public class DrawSphereGizmo : MonoBehaviour {
	void OnDrawGizmos() {
		Gizmos.color = Color.yellow;
		Gizmos.DrawSphere(transform.position, .5f);
		
	}
}
