using System;
using UnityEngine;

/// <summary>
/// The "level up" dialog shown on the game-over screen after the XP bar fills: the new level, the
/// coin reward, and the bear outfit that this level unlocks, if any.
/// </summary>
public class PlayerLevelDialog : Dialog
{
	public UILabel levelLabel;
	public UILabel rewardLabel;
	public GameObject newBearGroup;
	public UILabel newBearLabel;

	public bool isActive = false;

	private Action okDelegate;

	void OnDisable()
	{
		isActive = false;
	}

	/// <summary>
	/// lvl is the level just reached (as displayed), coinAmt the coins MissionManager grants for it;
	/// okDelegate runs when the player closes the dialog.
	/// </summary>
	public void ShowLevelUpDialog(int lvl, int coinAmt, Action okDelegate)
	{
		this.okDelegate = okDelegate;
		isActive = true;
		// Dismiss gives the key focus back to what had it.
		focusHistory = UICamera.selectedObject;

		string body = "You earned " + coinAmt + " coins!";

		// An outfit that unlocks at exactly this level becomes owned now.
		BearOutfits.OutfitDetails newBear = null;
		if (BearOutfits.outfitDict != null && BearOutfits.UnlockedSomethingNew(lvl))
		{
			newBear = BearOutfits.GetUnlockedBearAt(lvl);
			BearOutfits.PurchaseOutfit(newBear);
			if (EnemyManager.instance != null)
			{
				EnemyManager.instance.SetNewlyUnlocked(newBear);
			}
			body += "\nNew bear unlocked: " + newBear.name + "!";
		}

		if (levelLabel != null)
		{
			levelLabel.text = lvl.ToString();
		}
		if (rewardLabel != null)
		{
			rewardLabel.text = coinAmt.ToString();
		}
		if (newBearGroup != null)
		{
			NGUITools.SetActive(newBearGroup, newBear != null);
		}
		if (newBearLabel != null && newBear != null)
		{
			newBearLabel.text = newBear.name.ToString();
		}

		SoundManager.instance.PlaySoundFromResources("Sounds/GUI/SndGUI_level_up", audio);

		ShowOk("LEVEL " + lvl + "!", body, "OK", DialogClosed);
	}

	private void DialogClosed()
	{
		isActive = false;

		if (NextUnlockManager.instance != null)
		{
			NextUnlockManager.instance.UpdateValues();
		}

		if (Menu.instance != null)
		{
			Menu.instance.PlayerLevelDialogHidden();
		}

		// Cleared before the call so a new level-up started from the delegate keeps its own one.
		Action del = okDelegate;
		okDelegate = null;
		if (del != null)
		{
			del();
		}
	}

	public void CloseOnBack()
	{
		OkClicked();
	}
}
