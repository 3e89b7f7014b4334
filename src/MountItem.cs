/*
 * Consumable item that also refers to an UpgradeItem through mountUpgrade.
 */
using UnityEngine;
public class MountItem : ConsumableItem
{
	public UpgradeItem mountUpgrade;
}
