/*
 * Raises a looping engine sound's pitch while the enemy's vehicle moves, between Activate and
 * Deactivate.
 */
using UnityEngine;

public class EngineSounds : MonoBehaviour 
{
	private Enemy enemy;
	bool isActive = false;
	
	void Awake()
	{
		enemy = GetComponent<Enemy>();
	}
	
	public void Activate ()
	{
		audio.pitch = 0.6f;
		gameObject.audio.Play();
		isActive = true;
	}
	
	void Update () 
	{
		if (audio.isPlaying && enemy.IsVehicleMoving() && Time.timeScale > 0 && isActive) {
			// Starting at 0.6, 250 frames reach 1.1, and the pitch then wraps to 0.8.
			audio.pitch += 0.002f;
			if (audio.pitch > 1.1f)
			{
				audio.pitch = 0.8f;
			}
		}
		else if (!isActive && audio.isPlaying)
		{
			audio.Stop();
		}
	}
	
	public void Deactivate ()
	{
		gameObject.audio.pitch = 1f;
		gameObject.audio.Stop();
		isActive = false;
	}
}
