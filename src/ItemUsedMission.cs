/*
 * Adds the used amount when the used grenade type equals Target, and reports Target as the weapon
 * the mission requires.
 */
using UnityEngine;

[AddComponentMenu("Missions/Use Item")]
public class ItemUsedMission : Mission
{
	public struct ItemUsed
	{
		public GrenadeManager.GrenadeType Type;
		public int Amount;
	}
	
	public GrenadeManager.GrenadeType Target;
	
	public void OnItemUsed(ItemUsed data)
	{
        // A BossNuke use is counted as a Nuke before the comparison, so a Nuke target counts both
        // kinds.
        if (data.Type == GrenadeManager.GrenadeType.BossNuke)
            data.Type = GrenadeManager.GrenadeType.Nuke;
        if (Target == data.Type)
            AddAmount(data.Amount);
	}

    public override GrenadeManager.GrenadeType GetWeaponRequired()
    {
        return Target;
    }
}
