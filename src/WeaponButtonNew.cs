/*
 * A weapon entry in a selection list. It shows its consumable count, or "~" for the rock, and
 * hides its lock, gem and new overlays once KeychainPrefs holds "Unlock" or "SeenInStore" followed
 * by the type name. Start looks up the upgrade record before calling UpdateLock, which reads the
 * grenade type from that record. Clicking the entry scrolls the current weapon select dialog to
 * it.
 */
using UnityEngine;

public class WeaponButtonNew : InventoryListener 
{
	public GrenadeManager.GrenadeType grenadeType;
	public InventoryManager.ComsumableType consumableType;
	public UILabel numLeftLabel;
	
	public System.Action onInventoryUpdate;
	public UISprite lockSprite;
	public UISprite gemSprite;
	public UISprite newSprite;
	
	private GrenadeUpgrade grenadeDetails;
	
	// Use this for initialization
	void Start () 
	{
	    // Replaces any label assigned in the inspector with the first UILabel found on this object
	    // or its children.
	    numLeftLabel = GetComponentInChildren<UILabel>();
		if (numLeftLabel && grenadeType == GrenadeManager.GrenadeType.Rock)
			numLeftLabel.text = "~";
	    if (consumableType != InventoryManager.ComsumableType.None)
	    {
	        UpdateInventory(InventoryManager.instance.GetItemCount(consumableType));
	        InventoryManager.instance.RegisterInventoryListener(consumableType, this);
	    }
		
		grenadeDetails = GrenadeUpgradeManager.instance.GetGrenadeUpgrade(grenadeType);
		UpdateLock();
		UpdateNewBanner();
	}

	public void UpdateNewBanner()
	{
		if( newSprite != null && KeychainPrefs.HasKey("SeenInStore" + grenadeType.ToString()) ) {
			newSprite.enabled = false;
		}
	}
	
	public void UpdateLock()
	{
		if (lockSprite != null && KeychainPrefs.HasKey("Unlock" + grenadeDetails.grenadeType.ToString()))
		{
			lockSprite.enabled = false;
			gemSprite.enabled = false;
		}
	}
	
	public override void UpdateInventory (int count)
	{
		if (numLeftLabel && grenadeType == GrenadeManager.GrenadeType.Rock)
			numLeftLabel.text = "~";
		else if(numLeftLabel)
            numLeftLabel.text = count.ToString();
		
		if (onInventoryUpdate != null)
			onInventoryUpdate();
	}
	
	public void WeaponClicked()
	{
		WeaponSelectDialog.currInstance.ScrollToObject(gameObject);
	}
}
