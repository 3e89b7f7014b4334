/*
 * Counts one for each destroyed enemy whose type equals Target and ignores every other type.
 */
using UnityEngine;

[AddComponentMenu("Missions/Destroy")]
public class DestroyedMission : Mission
{
	public enum EnemyType
	{
		Bear = 0,
		Rhino,
		Crate,
		Boss,
	}

   public EnemyType Target;

	public void OnDestroyed(EnemyType type)
	{
		if (type == Target)
			AddAmount (1);
	}
}
