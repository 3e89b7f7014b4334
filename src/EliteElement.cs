/*
 * Registers itself with the game controller on Start and shows its object only in elite mode,
 * refreshing every child TargetVisuals when shown.
 */
using UnityEngine;

public class EliteElement : MonoBehaviour {
	// Use this for initialization
	void Start () 
	{
		ObjectBroker.Get<KittensGameController>().elites.Add(this);
		Refresh();
	}
	
	public void Refresh() 
	{
		if (LoadNextLevel.eliteMode == false)
		{
			gameObject.SetActive(false);
		}
		else
		{
			gameObject.SetActive(true);
			TargetVisuals[] tgVis = gameObject.GetComponentsInChildren<TargetVisuals>();
			foreach (TargetVisuals it in tgVis)
			{
				if (it != null)
				{
					it.Refresh();
				}
			}
		}
	}
}
