/*
 * Adds the bought amount when the bought consumable equals Target, and reports Target, converted
 * to a grenade type, as the required weapon.
 */
using UnityEngine;

[AddComponentMenu("Missions/Item Bought")]
public class ItemBoughtMission : Mission
{
	public struct ItemBought
	{
		public InventoryManager.ComsumableType Type;
		public int Amount;
	}
	
	public InventoryManager.ComsumableType Target;
	
	public void OnItemBought(ItemBought data)
	{
		if (data.Type == Target)
			AddAmount (data.Amount);
	}

    public override GrenadeManager.GrenadeType GetWeaponRequired()
    {
        return GrenadeManager.ConsumableToGrenade(Target);
    }
}
