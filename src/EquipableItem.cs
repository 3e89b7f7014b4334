/*
 * Equipable store item whose default equip type is the inspector-set myEquipType, which subclasses
 * may override.
 */
using UnityEngine;
public class EquipableItem : StoreItem
{
	public StoreManager.EquipType myEquipType;
	public float coinMultiplier;
	public float chanceForDollar;
	public float chanceForTrophy;
	public virtual StoreManager.EquipType equipType()
	{
		return this.myEquipType;
	}
}
