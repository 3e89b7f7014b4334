/*
 * Mission whose progress rises by one each time OnRepaired is received.
 */
using UnityEngine;

[AddComponentMenu("Missions/Repair")]
public class RepairedMission : Mission 
{
	public void OnRepaired()
	{
		AddAmount(1);
	}
}
