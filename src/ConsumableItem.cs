/*
 * Store item carrying up to two consumable types with their counts, flagged as consumable in
 * Awake.
 */
using UnityEngine;
public class ConsumableItem : StoreItem
{
	public InventoryManager.ComsumableType consumableType;
	public InventoryManager.ComsumableType consumableType2;
	public int numberOfConsumables;
	public int numberOfConsumables2;
	private void Awake()
	{
		base.isConsumable = true;
	}
}
