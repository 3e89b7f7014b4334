/*
 * Rocks the head's local x rotation between 10 and 16 degrees using real time, so it keeps moving
 * when time scale is zero. It climbs at 35 degrees per second until above 16, then falls at 15
 * until below 10.
 */
using UnityEngine;
using P31RestKit;

/// <summary>
/// handles teddy head bob
/// </summary>
public class TeddyHeadBob : MonoBehaviour
{
	private Transform myTransform;
	private float realTimeLastFrame;
	
	private float speed = 35;
	
	void Awake()
	{
		myTransform = transform;
	}
	
	void OnEnable()
	{
		realTimeLastFrame = Time.realtimeSinceStartup;
	}
	
	void Update()
	{
		float currRot = myTransform.localRotation.eulerAngles.x;
		if (currRot < 10)
		{
			currRot = 10;
			speed = 35;
		}
		else if (currRot > 16)
		{
			currRot = 16;
			speed = -15;
		}
		
		myTransform.localRotation = Quaternion.Euler(currRot + (Time.realtimeSinceStartup - realTimeLastFrame) * speed, 200, 0);
		realTimeLastFrame = Time.realtimeSinceStartup;
	}
	
	
	void OnApplicationPause(bool enabled)
	{
		// Resets the real-time reference so the time spent paused is not applied as one large
		// rotation step.
		OnEnable();
	}
}
