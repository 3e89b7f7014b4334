/*
 * Game mode item whose tuning values can be replaced at runtime. Each getter returns the matching
 * field of the FetchPrices.gameModeDetails entry for myGameMode when that dictionary has one, and
 * the item's own field otherwise. Once an entry is present, every getter reads from it, so remote
 * data cannot override one value while the others stay local.
 */
using UnityEngine;
public class GameModeItem : EquipableItem
{
	public enum GameMode
	{
		Normal,
		Hard,
		Insane,
		Experienced
	}
	/// <summary>
	/// Key into FetchPrices.gameModeDetails, so two items with the same mode get the same remote
	/// values.
	/// </summary>
	public GameModeItem.GameMode myGameMode;
	/// <summary>
	/// This field and those below are fallbacks, used only when gameModeDetails has no entry for
	/// myGameMode.
	/// </summary>
	public int startDistance;
	public float multiplier;
	public float startSpeed;
	public float speedIncrease;
	public float speedMax;
	public float stumbleReduction;
	public float stumbleRecovery;
	/// <summary>
	/// Min/max pairs are returned as stored; nothing here checks that min is at most max.
	/// </summary>
	public int yardMin;
	public int yardMax;
	public int roofMin;
	public int roofMax;
	public int carMin;
	public int carMax;
	public int trenchMin;
	public int trenchMax;
	public override StoreManager.EquipType equipType()
	{
		return StoreManager.EquipType.GameMode;
	}
	/// <summary>
	/// Example: with an entry for Hard whose startDistance is 500, a Hard item returns 500 even if
	/// its own field is 0; without that entry it returns 0.
	/// </summary>
	public int GetStartDistance()
	{
		if (FetchPrices.gameModeDetails.ContainsKey(this.myGameMode))
		{
			return FetchPrices.gameModeDetails[this.myGameMode].startDistance;
		}
		return this.startDistance;
	}
	/// <summary>
	/// Uses the same pattern as every getter below: the remote entry first, the local field
	/// otherwise.
	/// </summary>
	public float GetMultiplier()
	{
		if (FetchPrices.gameModeDetails.ContainsKey(this.myGameMode))
		{
			return FetchPrices.gameModeDetails[this.myGameMode].multiplier;
		}
		return this.multiplier;
	}
	public float GetStartSpeed()
	{
		if (FetchPrices.gameModeDetails.ContainsKey(this.myGameMode))
		{
			return FetchPrices.gameModeDetails[this.myGameMode].startSpeed;
		}
		return this.startSpeed;
	}
	public float GetSpeedIncrease()
	{
		if (FetchPrices.gameModeDetails.ContainsKey(this.myGameMode))
		{
			return FetchPrices.gameModeDetails[this.myGameMode].speedIncrease;
		}
		return this.speedIncrease;
	}
	public float GetSpeedMax()
	{
		if (FetchPrices.gameModeDetails.ContainsKey(this.myGameMode))
		{
			return FetchPrices.gameModeDetails[this.myGameMode].speedMax;
		}
		return this.speedMax;
	}
	public float GetStumbleReduction()
	{
		if (FetchPrices.gameModeDetails.ContainsKey(this.myGameMode))
		{
			return FetchPrices.gameModeDetails[this.myGameMode].stumbleReduction;
		}
		return this.stumbleReduction;
	}
	public float GetStumbleRecovery()
	{
		if (FetchPrices.gameModeDetails.ContainsKey(this.myGameMode))
		{
			return FetchPrices.gameModeDetails[this.myGameMode].stumbleRecovery;
		}
		return this.stumbleRecovery;
	}
	public int GetYardMin()
	{
		if (FetchPrices.gameModeDetails.ContainsKey(this.myGameMode))
		{
			return FetchPrices.gameModeDetails[this.myGameMode].yardMin;
		}
		return this.yardMin;
	}
	public int GetYardMax()
	{
		if (FetchPrices.gameModeDetails.ContainsKey(this.myGameMode))
		{
			return FetchPrices.gameModeDetails[this.myGameMode].yardMax;
		}
		return this.yardMax;
	}
	public int GetRoofMin()
	{
		if (FetchPrices.gameModeDetails.ContainsKey(this.myGameMode))
		{
			return FetchPrices.gameModeDetails[this.myGameMode].roofMin;
		}
		return this.roofMin;
	}
	public int GetRoofMax()
	{
		if (FetchPrices.gameModeDetails.ContainsKey(this.myGameMode))
		{
			return FetchPrices.gameModeDetails[this.myGameMode].roofMax;
		}
		return this.roofMax;
	}
	public int GetCarMin()
	{
		if (FetchPrices.gameModeDetails.ContainsKey(this.myGameMode))
		{
			return FetchPrices.gameModeDetails[this.myGameMode].carMin;
		}
		return this.carMin;
	}
	public int GetCarMax()
	{
		if (FetchPrices.gameModeDetails.ContainsKey(this.myGameMode))
		{
			return FetchPrices.gameModeDetails[this.myGameMode].carMax;
		}
		return this.carMax;
	}
	public int GetTrenchMin()
	{
		if (FetchPrices.gameModeDetails.ContainsKey(this.myGameMode))
		{
			return FetchPrices.gameModeDetails[this.myGameMode].trenchMin;
		}
		return this.trenchMin;
	}
	public int GetTrenchMax()
	{
		if (FetchPrices.gameModeDetails.ContainsKey(this.myGameMode))
		{
			return FetchPrices.gameModeDetails[this.myGameMode].trenchMax;
		}
		return this.trenchMax;
	}
}
