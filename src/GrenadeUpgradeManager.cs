/*
 * Collects the GrenadeUpgrade components on its own GameObject by grenade type and serves them
 * through a static instance set in Awake. Lookups fall back to TYPE_REMAPPING, so a type without
 * its own upgrade shares another's. Kills and resets change upgrade state and then notify every
 * observer with the affected type.
 */
using UnityEngine;
using System;
using System.Collections.Generic;	//dictionary class

public class GrenadeUpgradeManager : MonoBehaviour
{
	public const int WEAPON_LEVELS = 4;

	public static GrenadeUpgradeManager instance;
	private Dictionary<GrenadeManager.GrenadeType, GrenadeUpgrade> upgrades;
	/// <summary>
	/// Starts as an empty lambda so invoking it needs no null check, even after every observer is
	/// removed.
	/// </summary>
	private Action<GrenadeManager.GrenadeType> upgradeObservers = (a) => {};
	private static Dictionary<GrenadeManager.GrenadeType, GrenadeManager.GrenadeType> TYPE_REMAPPING = new Dictionary<GrenadeManager.GrenadeType, GrenadeManager.GrenadeType>(){	// weapons that fire the same but have different projectiles
		{GrenadeManager.GrenadeType.Cluster, GrenadeManager.GrenadeType.Bomb}
		};
	
	private void Awake()
	{
		instance = this;
		upgrades = new Dictionary<GrenadeManager.GrenadeType, GrenadeUpgrade>();
		GrenadeUpgrade[] upgradeArray = GetComponents<GrenadeUpgrade>();
		foreach( GrenadeUpgrade upgrade in upgradeArray )
		{
			// A second component with the same type replaces the first.
			upgrades[ upgrade.grenadeType ] = upgrade;
		}
	}
	
	public GrenadeUpgrade GetGrenadeUpgrade( GrenadeManager.GrenadeType grenadeType )
	{
		GrenadeUpgrade upgrade;
		if (upgrades.TryGetValue(grenadeType, out upgrade))
			return upgrade;
		
		foreach (KeyValuePair<GrenadeManager.GrenadeType, GrenadeManager.GrenadeType> pair in TYPE_REMAPPING)
		{
			// Example: Cluster, lacking its own upgrade, resolves to the Bomb upgrade.
			if (pair.Key == grenadeType && upgrades.TryGetValue(pair.Value, out upgrade))
				return upgrade;
		}
		
		return null;
	}

	public void AddObserver( Action<GrenadeManager.GrenadeType> observer )
	{
		// Removing first stops a repeated AddObserver from registering the same delegate twice.
		upgradeObservers -= observer;
		upgradeObservers += observer;
	}

	public void RemoveObserver( Action<GrenadeManager.GrenadeType> observer )
	{
		upgradeObservers -= observer;
	}
	
	/// <summary>
	/// Kills with no matching upgrade are ignored. Otherwise the HUD shows one XP and observers get
	/// the upgrade's own type, so a Cluster kill resolved to Bomb is reported as Bomb.
	/// </summary>
	public void BearKilled( GrenadeManager.GrenadeType grenadeType )
	{
		GrenadeUpgrade upgrade = GetGrenadeUpgrade(grenadeType);
		if( upgrade == null)
			return;
		
		// Show HUD bar
		if( Hud.instance != null )
		{
			//show bar
			Hud.instance.ShowXPCountWon( 1 );
		}
		
		// Increment bear counter
		upgrade.Increment();
		
		// Update observers
		upgradeObservers( upgrade.grenadeType );		
	}
	
	public void ResetAllUpgrades()
	{
		// Reset all upgrades by changing stored values and notify display that things have changed
		foreach( KeyValuePair<GrenadeManager.GrenadeType, GrenadeUpgrade> pair in upgrades )
		{
			pair.Value.Reset();
			upgradeObservers( pair.Key );
		}
	}
}
