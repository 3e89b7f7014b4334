/*
 * Switches the thrown weapon to the flame bale and hides the right tool box.
 */
using UnityEngine;

public class FlameBaleButtonAction : WeaponButtonAction 
{
	public override bool ConsumeImmediately 
	{
		get { return false; }
	}
	
	public override void Run ()
	{
		GrenadeManager.instance.SwitchWeapon(GrenadeManager.GrenadeType.FlameBale);
		Hud.instance.HideRightToolBox();
	}
}
