using UnityEngine;

public static class VectorUtil
{
	/// <summary>
	/// True when a and b are less than dist apart; compares squared lengths, so no square root.
	/// </summary>
	public static bool CloserThan(Vector3 a, Vector3 b, float dist)
	{
		return (a - b).sqrMagnitude < dist * dist;
	}
}
