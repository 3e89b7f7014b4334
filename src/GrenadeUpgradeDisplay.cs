/*
 * Shows one grenade type's upgrade state in NGUI widgets: the next level's description, a ruby
 * price colored by affordability, an upgrade button, per-level radial fills and stars. Start
 * fetches the GrenadeUpgrade from GrenadeUpgradeManager. UpdateDisplay then redraws when the panel
 * becomes active, when the manager reports this type (only if liveUpdating), or when
 * SwitchGrenadeType picks a new type. A purchase event only recolors the price. With no upgrade
 * for the type, all child objects are deactivated instead.
 */
using UnityEngine;

public class GrenadeUpgradeDisplay : MonoBehaviour
{
	[SerializeField] private UIButton unlockLevelButton;
	[SerializeField] private UILabel nextLevelDescLabel;
	[SerializeField] public UILabel unlockLevelPrice;
	[SerializeField] private GrenadeManager.GrenadeType grenadeType;
	/// <summary>
	/// When true, Start subscribes to manager notifications, so kills and resets refresh the
	/// display without the panel being reopened.
	/// </summary>
	[SerializeField] private bool liveUpdating;
	
	[SerializeField] private UISlider killsProgressBar;
	[SerializeField] private UISprite[] filledStars;
	
	private GrenadeUpgrade upgrade;
	[SerializeField] private UIFilledSprite radialProgress1;
	[SerializeField] private UIFilledSprite radialProgress2;
	[SerializeField] private UIFilledSprite radialProgress3;	
	[SerializeField] private UIFilledSprite radialProgress4;
public bool showUpgradeButton;
	private void Start()
	{
		upgrade = GrenadeUpgradeManager.instance.GetGrenadeUpgrade( grenadeType );
		UpdateDisplay();
		PanelActiveUtil.AddObserver( gameObject, OnPanelActiveChanged );
		if( liveUpdating )
		{
			GrenadeUpgradeManager.instance.AddObserver( OnUpgradeUpdated );
		}
		// Set after the first UpdateDisplay, so that call uses the serialized value and later
		// refreshes use true.
		showUpgradeButton = true;
		InAppPurchase.OnPurchaseListener += UpdatePriceLabelColors;
	}

	private void OnDestroy()
	{
		PanelActiveUtil.RemoveObserver( gameObject, OnPanelActiveChanged );
		GrenadeUpgradeManager.instance.RemoveObserver( OnUpgradeUpdated );
		InAppPurchase.OnPurchaseListener -= UpdatePriceLabelColors;
	}
	
	public void SwitchGrenadeType( GrenadeManager.GrenadeType newGrenadeType )
	{
		grenadeType = newGrenadeType;
		upgrade = GrenadeUpgradeManager.instance.GetGrenadeUpgrade( grenadeType );
		// A type with no upgrade hides all children rather than leaving the previous type's values
		// on screen.
		if( upgrade != null )
		{
			NGUITools.SetActiveChildren( gameObject, true, true );
			UpdateDisplay();
		}
		else
		{
			NGUITools.SetActiveChildren( gameObject, false, true );
		}		
	}
	
	public GrenadeUpgrade GetUpgradeDetails()
	{
		return upgrade;
	}

	private void OnPanelActiveChanged( bool isActive )
	{
		if( isActive )
		{
			UpdateDisplay();
		}
	}

	private void OnUpgradeUpdated( GrenadeManager.GrenadeType upgradedGrenadeType )
	{
		if( upgradedGrenadeType == grenadeType)
		{
			UpdateDisplay();
		}
	}
	
	public void HideUpgradeButton()
	{
		showUpgradeButton = false;
		unlockLevelButton.gameObject.SetActiveRecursively(false);
	}

	public void UpdatePriceLabelColors()
	{
		if( unlockLevelPrice != null )
		{
			// Red means the price exceeds the Bucks count, e.g. price 50 with 30 Bucks; an equal
			// count stays white.
			if ( GetUpgradePriceRubies() > InventoryManager.GetConsumableCount(InventoryManager.ComsumableType.Bucks) )
				unlockLevelPrice.color = Color.red;
			else
				unlockLevelPrice.color = Color.white;
		}
	}

	public string GetNextUpgradeDescription()
	{
		if( upgrade != null )
		{
			// Reads the info of the level after the current one: level 0 reads info 1, level 2
			// reads info 3. Level 3 reads info 4 only if that entry exists; anything else returns
			// "Maxed out!".
			int currentLevel = upgrade.GetCurrentLevel();
			if (currentLevel == 0)
				return upgrade.GetUpgradeInfo( 1 ).dialogDescription;
			else if ( currentLevel == 1 )
				return upgrade.GetUpgradeInfo( 2 ).dialogDescription;
			else if ( currentLevel == 2 )
				return upgrade.GetUpgradeInfo( 3 ).dialogDescription;

			else if ( currentLevel == 3 && upgrade.GetUpgradeInfo(4) != null)
				return upgrade.GetUpgradeInfo( 4 ).dialogDescription;

			else
				return "Maxed out!";
		}
		return string.Empty;
	}

	public int GetUpgradePriceRubies()
	{
		if( upgrade != null )
		{
			return upgrade.GetUpgradePriceRubies();
		}
		return 0;
	}
	

	public bool isMaxedOut()
	{
		// With no upgrade the type counts as maxed, which keeps the button hidden; otherwise maxed
		// means level 4 or higher.
		if (upgrade != null)
			return upgrade.GetCurrentLevel() >= GrenadeUpgradeManager.WEAPON_LEVELS;
		else
			return true;
	}
	
	public void UpdateDisplay()
	{
		if (upgrade != null)
		{
			// Darts and Plunger block the button while their "Unlock" key is 0 or missing; other
			// types are never limited.
			bool isS3MLimited = (grenadeType == GrenadeManager.GrenadeType.Darts && KeychainPrefs.GetInt( "Unlock" + GrenadeManager.GrenadeType.Darts.ToString(), 0) == 0) || 	//this is the darts weapon locker
								(grenadeType == GrenadeManager.GrenadeType.Plunger && KeychainPrefs.GetInt( "Unlock" + GrenadeManager.GrenadeType.Plunger.ToString(), 0) == 0);

			if (unlockLevelButton != null)
				unlockLevelButton.gameObject.SetActiveRecursively( !isMaxedOut() && GetUpgradePriceRubies() > 0 && showUpgradeButton && !isS3MLimited);
			
			if(nextLevelDescLabel != null)
			{
				nextLevelDescLabel.text = GetNextUpgradeDescription();
			}
			if (unlockLevelPrice != null)
				unlockLevelPrice.text = GetUpgradePriceRubies().ToString();
			
			UpdatePriceLabelColors();

			if( filledStars != null )
			{
				// A null progress is drawn as full and hides the kills bar.
				float? progress = upgrade.GetCurrentLevelProgress();
				if( killsProgressBar != null )
				{
					NGUITools.SetActive( killsProgressBar.gameObject, progress != null );
					killsProgressBar.sliderValue = (progress ?? 1f);
				}
				
				// Only the current level's ring shows progress. Example: level 1 with progress 0.4
				// gives ring 2 at 0.4 and the others 0; at level 4 every ring is 0.
				int currentLevel = upgrade.GetCurrentLevel();
				
				if (currentLevel == 0 && radialProgress1 != null)
					radialProgress1.fillAmount = (progress ?? 1f);
				else if (radialProgress1 != null)
					radialProgress1.fillAmount = 0;
					
				if (currentLevel == 1 && radialProgress2 != null)
					radialProgress2.fillAmount = (progress ?? 1f);
				else if (radialProgress2 != null)
					radialProgress2.fillAmount = 0;
					
				if (currentLevel == 2 && radialProgress3 != null)
					radialProgress3.fillAmount = (progress ?? 1f);
				else if (radialProgress3 != null)
					radialProgress3.fillAmount = 0;
					
				if (currentLevel == 3 && radialProgress4 != null)
					radialProgress4.fillAmount = (progress ?? 1f);
				else if (radialProgress4 != null)
					radialProgress4.fillAmount = 0;
				
				// Star i lights when the level exceeds i, so level 2 lights stars 0 and 1; the
				// length check allows fewer stars than levels.
				for( int i = 0; i < GrenadeUpgradeManager.WEAPON_LEVELS; i++ )
				{
					if(filledStars.Length >= i+1 && filledStars[i] != null)
					{		
						filledStars[ i ].enabled = ( currentLevel > i );
					}
				}
			}
			else
			{
				Debug.LogError(("Attempting to update GrenadeUpgradeDisplay progress without progress bar OR 2 filled stars attached! " + grenadeType.ToString()));
				Debug.LogError("filled stars == null? " + (filledStars == null));
				Debug.LogError("filled stars count = " + (filledStars != null ? filledStars.Length : 0));
			}
		}
		else
		{
			NGUITools.SetActiveChildren( gameObject, false, true );
		}
		
		//hide the old loaded indicator stuff
		if( killsProgressBar != null )
			NGUITools.SetActive( killsProgressBar.gameObject, false );
	}

}
