/*
 * Counts one per kill made with the Target grenade type and reports Target as the weapon the
 * mission requires.
 */
using UnityEngine;

[AddComponentMenu("Missions/DestroyedWith")]
public class DestroyedWithMission : Mission
{
	public GrenadeManager.GrenadeType Target;
	
	public void OnDestroyedWith(GrenadeManager.GrenadeType type)
	{

        // A BossNuke counts as a Nuke.
        if (type == GrenadeManager.GrenadeType.BossNuke)
            type = GrenadeManager.GrenadeType.Nuke;
		if (type == Target)
			AddAmount (1);
	}

    public override GrenadeManager.GrenadeType GetWeaponRequired()
    {
        return Target;
    }
}
