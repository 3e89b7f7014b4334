/*
 * Each call to OnFinishedGames adds one finished game to the amount.
 */
using UnityEngine;

[AddComponentMenu("Missions/Finished Games")]
public class FinishedGamesMission : Mission
{
	public void OnFinishedGames()
	{
		AddAmount (1);
	}
}
