using UnityEngine;

public class ParticleChildDestroyer : MonoBehaviour
{
	// Use this for initialization
	void Awake ()
	{
		// Particle children are dropped entirely on low-end devices.
		if(UtilScript.isShittyDevice())
		{
			Destroy(gameObject);
		}
	}
}
