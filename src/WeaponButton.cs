/*
 * A toolbar button for one weapon. A click activates the weapon when it is free, when its custom
 * action needs no currency, or when at least one of its consumable is held; otherwise it opens the
 * buy slide-out, whose callback activates it unless disableAutoEquip is set. Activation runs the
 * WeaponButtonAction on the same object when there is one, spending an item first only if that
 * action both requires currency and consumes immediately; otherwise it switches the grenade type.
 * It listens for inventory changes to refresh its count label.
 */
using UnityEngine;
using System.Collections;

public class WeaponButton : InventoryListener 
{
	public GrenadeManager.GrenadeType grenadeType;
	public InventoryManager.ComsumableType consumableType;
	public bool disableAutoEquip = false;
	public UILabel numLeftLabel;
	public BuyWeaponPanel buySlideOut;
	private WeaponButtonAction customAction;
	public ThrobSprite throbbingIcon;
	
	public void OnClick()
	{
		if ( customAction != null && customAction.IsDisabled )
			return;
		
		// Stopping the throb can leave the button mid-scale; the next UpdateInventory call sets it
		// back to one.
		StopCoroutine("ThrobRoutine");
		if (CanActivate())
			Activate();
		else
			ShowBuySlideOut();
	}
	
	void Awake()
	{
		customAction = gameObject.GetComponent<WeaponButtonAction>();
	}
	
	// Use this for initialization
	void Start () 
	{
		if (consumableType != InventoryManager.ComsumableType.None)
		{
			UpdateInventory(InventoryManager.instance.GetItemCount(consumableType));
			InventoryManager.instance.RegisterInventoryListener(consumableType, this);
		}
	}
	
	public override void UpdateInventory (int count)
	{
		transform.localScale = Vector3.one;
		
		if(numLeftLabel) numLeftLabel.text = count.ToString();
	}
	
	public void OnBuyClicked()
	{
		ShowBuySlideOut();
	}
	
	public void Throb()
	{
		StartCoroutine("ThrobRoutine");	
	}
	
	IEnumerator ThrobRoutine()
	{
		Transform myTransform = transform;
		
		int count = 0;
		// Runs six one-second phases that alternate between growing to 1.3 and shrinking back to
		// 1, chosen by whether the current scale is above 1.
		while (count < 6)
		{
			float startTime = Time.time;
			Vector3 target = Vector3.one * 1.3f;
			if (myTransform.localScale.x > 1)
				target = Vector3.one;
				
			while (Time.time < startTime + 1f)
			{
				// The lerp factor is the elapsed seconds, so each phase reaches its target by the
				// end of its second.
				myTransform.localScale = Vector3.Lerp(myTransform.localScale, target, Time.time - startTime);
				yield return new WaitForEndOfFrame();
			}
			
			count++;
		}
		myTransform.localScale = Vector3.one;
	}
	
	private bool CanActivate()
	{
		// Free item, like cherry bomb or basic trap
		if (consumableType == InventoryManager.ComsumableType.None)
			return true;
		
		if (customAction != null && !customAction.RequiresCurrency)
			return true;
		
		return InventoryManager.instance.GetItemCount(consumableType) > 0;
	}
	
	private void Activate()
	{
		if (customAction != null)
		{
			if (customAction.RequiresCurrency && customAction.ConsumeImmediately)
				InventoryManager.instance.AddItemCount(consumableType, -1, InventoryManager.TransactionType.Spent);
			
			customAction.Run();
		}
		else
		{
			GrenadeManager.instance.SwitchWeapon(grenadeType);
			Hud.instance.HideAllToolboxes();
		}
	}
	
	private bool CanBuyItem(ConsumableItem item)
	{
		if (!item.usesInGameCurrency)
			return true;
		
		InventoryManager.ComsumableType currencyType = item.currencyUsed;
		int stock = InventoryManager.instance.GetItemCount(currencyType);
		return stock >= item.GetCurrentPrice();
	}
	
	private void ShowBuySlideOut()
	{
        // The slide-out opens only while time scale is zero; at any other time, a click that
        // cannot activate does nothing.
        if (Time.timeScale == 0)
            buySlideOut.Show(grenadeType, consumableType, transform.localPosition.y, delegate()
            {
                if( !disableAutoEquip )
				    Activate();
            });
	}
}
