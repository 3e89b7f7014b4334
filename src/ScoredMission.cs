/*
 * Mission adding each score passed to OnScored, capped at GoalAmount.
 */
using UnityEngine;

[AddComponentMenu("Missions/Score Earned")]
public class ScoredMission : Mission 
{
	public void OnScored(int score)
	{
		AddAmount(score);
	}
}
