/*
 * Adds the coin count passed to OnCollected to the mission's amount.
 */
using UnityEngine;

[AddComponentMenu("Missions/Collection")]
public class CollectedMission : Mission
{
	public void OnCollected(int coins)
	{
		AddAmount (coins);
	}
	
}
