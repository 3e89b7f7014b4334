/*
 * Activates the oil barrel unless it is already active, then hides the right tool box.
 */
using UnityEngine;

public class OilBarrelButtonAction : WeaponButtonAction 
{
	
	public override bool ConsumeImmediately 
	{
		get { return false; }
	}
	
	public override void Run ()
	{
        if( !OilBarrel.instance.IsActive() )
		    OilBarrel.instance.Activate();
		Hud.instance.HideRightToolBox();
	}
}
