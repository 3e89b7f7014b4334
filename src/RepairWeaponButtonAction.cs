/*
 * Hands repair kits to PowerupActive and hides every toolbox; WeaponButton subtracts nothing first
 * because ConsumeImmediately is false.
 */
using UnityEngine;
using P31RestKit;

public class RepairWeaponButtonAction : WeaponButtonAction 
{
	private float repairCooldownPeriod = 30;
	
	void Start()
	{
	}
	
	public override bool ConsumeImmediately 
	{
		get { return false; }
	}
	
	public override bool IsDisabled 
	{
		get { 
			return false;
		}
	}
	
	public void OnEnable()
	{
	}
	
	public override void Run ()
	{
		PowerupActive.ActivateButton(InventoryManager.ComsumableType.RepairKits);
		Hud.instance.HideAllToolboxes();
	}
}
