using UnityEngine;

/// <summary>
/// Works out which bear outfit unlocks next. Outfits unlock by player level; the next one can also
/// be bought early with rubies from the pause / game-over screen (Menu.UnlockNow).
/// </summary>
public class NextUnlockManager : MonoBehaviour
{
	public static NextUnlockManager instance;

	public UILabel nextBearLevelLabel;
	public UILabel nextBearNameLabel;
	public GameObject allUnlockedDisplay;

	void Awake()
	{
		instance = this;

		// The outfit table is built once; a second SetupOutfits would append duplicates to outfitList.
		if (BearOutfits.outfitDict == null)
		{
			BearOutfits.SetupOutfits();
		}
	}

	/// <summary>
	/// The outfit with the lowest unlock level that is not owned yet, or null when every bear is
	/// owned. Ties keep the order of BearOutfits.outfitList.
	/// </summary>
	public BearOutfits.OutfitDetails GetNextBear()
	{
		BearOutfits.OutfitDetails next = null;
		foreach (BearOutfits.OutfitDetails od in BearOutfits.outfitList)
		{
			if (!BearOutfits.IsOutfitPurchased(od) && (next == null || od.levelUnlocked < next.levelUnlocked))
			{
				next = od;
			}
		}
		return next;
	}

	/// <summary>
	/// Marks as owned every outfit whose unlock level the player has already reached, e.g. levels
	/// gained before this outfit existed or while the level-up dialog was skipped.
	/// </summary>
	public void RetroactiveBearUnlockCheck()
	{
		int level = MissionManager.Singleton.DisplayLevel;
		foreach (BearOutfits.OutfitDetails od in BearOutfits.outfitList)
		{
			if (od.levelUnlocked <= level && !BearOutfits.IsOutfitPurchased(od))
			{
				UtilScript.Log("NextUnlockManager - retroactively unlocking " + od.name + " for level " + level);
				BearOutfits.PurchaseOutfit(od);
			}
		}
		UpdateValues();
	}

	/// <summary>
	/// A spend that ran past zero leaves a negative ruby balance; it is put back to zero.
	/// </summary>
	public void RetroactiveGemCheck()
	{
		if (InventoryManager.instance != null && InventoryManager.GetConsumableCount(InventoryManager.ComsumableType.Bucks) < 0)
		{
			UtilScript.Log("NextUnlockManager - negative ruby balance reset to 0");
			InventoryManager.instance.ResetInventory(InventoryManager.ComsumableType.Bucks);
			InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Bucks, 0, InventoryManager.TransactionType.Spent, true);
		}
	}

	/// <summary>
	/// Shows the next bear and the level it unlocks at; with nothing left to unlock the
	/// all-unlocked display shows instead.
	/// </summary>
	public void UpdateValues()
	{
		BearOutfits.OutfitDetails next = GetNextBear();

		if (nextBearLevelLabel != null)
		{
			nextBearLevelLabel.text = (next == null) ? string.Empty : "Level " + next.levelUnlocked;
		}
		if (nextBearNameLabel != null)
		{
			nextBearNameLabel.text = (next == null) ? "All bears unlocked!" : next.name.ToString();
		}
		if (allUnlockedDisplay != null)
		{
			NGUITools.SetActive(allUnlockedDisplay, next == null);
		}
	}
}
