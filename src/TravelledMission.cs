/*
 * Mission adding each distance passed to OnTravelled to its progress.
 */
using UnityEngine;

[AddComponentMenu("Missions/Distance Travelled")]
public class TravelledMission : Mission 
{
	public void OnTravelled(int distance)
	{
		AddAmount(distance);
	}
}
