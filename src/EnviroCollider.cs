/*
 * Forwards IsHit to its EnviroAnimation while turnedOn is true.
 */
using UnityEngine;

public class EnviroCollider : MonoBehaviour 
{
	public EnviroAnimation enviroAnimation;

	public bool turnedOn = true;

	void IsHit()
	{
		if(turnedOn)
			enviroAnimation.IsHit();
	}
}
