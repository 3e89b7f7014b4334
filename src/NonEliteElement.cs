/*
 * Registers with the game controller, then activates its object tree only when elite mode is off;
 * Refresh reapplies this.
 */
using UnityEngine;

public class NonEliteElement : MonoBehaviour
{
	void Start()
	{
		ObjectBroker.Get<KittensGameController>().nonelites.Add(this);
		Refresh();
	}
	
	public void Refresh()
	{
		if (LoadNextLevel.eliteMode) {
			gameObject.SetActiveRecursively(false);
		} else {
			gameObject.SetActiveRecursively(true);
		}
	}
}
