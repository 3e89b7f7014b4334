/*
 * Spins about z at 180 degrees per real-time second, ignoring time scale.
 */
using UnityEngine;
using P31RestKit;

public class SpinningLoadingIndicator : IgnoreTimeScale
	
{
	void Update()
	{
		transform.Rotate(Vector3.forward * 180 * UpdateRealTimeDelta());
	}
}
