/*
 * Passes each OnDestroyedWith grenade type to GrenadeUpgradeManager.BearKilled, using the
 * singleton cached in Start.
 */
using UnityEngine;

public class GrenadeUpgradeEventForwarder : MonoBehaviour
{
	private GrenadeUpgradeManager grenadeUpgradeManager;
	
	// Use this for initialization
	void Start()
	{
		grenadeUpgradeManager = GrenadeUpgradeManager.instance;
	}

	private void OnDestroyedWith(GrenadeManager.GrenadeType grenadeType)
	{
		grenadeUpgradeManager.BearKilled(grenadeType);
	}
}
