/*
 * Tracks one weapon's upgrade level and its kill progress, saved in KeychainPrefs under keys built
 * from the weapon type. Increment adds a kill and moves up a level once the next level's
 * killsNeeded is reached, then saves both values. The getters read the current level's UpgradeInfo
 * and return neutral values at level 0, where no entry exists.
 */
using UnityEngine;
using System.Collections.Generic;

public class GrenadeUpgrade : MonoBehaviour {

	private const string BASE_KEY = "GrenadeUpgrade";
	private const string LEVEL_KEY = "Level";
	private const string LEVEL_KILLS_KEY = "LevelKills";
	
		public string grenadeName = "UPDATE ME";
	public string grenadeDescription = "UPDATE ME";
	public GrenadeManager.GrenadeType grenadeType;
	public int unlockPrice;
    public bool hasUpgradeLevels = true;

	[System.Serializable]
	public class UpgradeInfo {
		public int killsNeeded;
		public int extraClusters;
		public float reduceReloadTimeBy;
		public float critChance;
		public string dialogDescription;
        public float radiusMultiplier = 1.1f;
        public float visualRadiusMultiplier = 1.1f;
        public int upgradePriceRubies = 10;

        public float pwrMultiplier = 1f;
	}
	
	[SerializeField] private UpgradeInfo Level1;
	[SerializeField] private UpgradeInfo Level2;
	[SerializeField] private UpgradeInfo Level3;
	[SerializeField] private UpgradeInfo Level4;
	[SerializeField] private UpgradeInfo Level5;
	/// <summary>
	/// Index 0 holds level 1, so level N reads levels[N-1], and level 0 has no entry.
	/// </summary>
	private List<UpgradeInfo> levels;
	
	private int currentLevel;
	private int currentLevelKills;
	
	void Awake () {
		// The manager's level count is used only as the initial capacity.
		levels = new List<UpgradeInfo>(GrenadeUpgradeManager.WEAPON_LEVELS);
		levels.Add (Level1);
		levels.Add (Level2);
		levels.Add (Level3);
		levels.Add (Level4);

		// Level and kill count are reloaded from prefs, so progress carries across sessions.
		currentLevel = GetIntPref(LEVEL_KEY, 0);
		currentLevelKills = GetIntPref(LEVEL_KILLS_KEY, 0);
	}
	
	/// <summary>
	/// Example: at level 1 with 9 kills and a level 2 killsNeeded of 10, the kills reach 10, the
	/// level becomes 2, the kills go back to 0, and the new level is saved. At the top level, kills
	/// keep adding up without a level change.
	/// </summary>
	public void Increment () {
        if (!hasUpgradeLevels)
            return;

		currentLevelKills++;
		UpgradeInfo nextLevel = GetUpgradeInfo(currentLevel + 1);
		if (nextLevel != null && currentLevelKills >= nextLevel.killsNeeded) {
			currentLevel++;
			currentLevelKills = 0;
			SetIntPref(LEVEL_KEY, currentLevel);

            LifetimeStatsTracker.instance.LogLifetimeEvent("WeapLvl_" +  grenadeType.ToString() + "_" + currentLevel, true);

            Hud.instance.previewButtonLeft.ActivateAndLeaveUp(grenadeType,false,true);
		}
		// The kill count is saved on every call, not only when the level changes.
		SetIntPref(LEVEL_KILLS_KEY, currentLevelKills);
	}
	
	public UpgradeInfo GetCurrentUpgradeInfo()
	{
		return GetUpgradeInfo(currentLevel);
	}
	
	public int GetCurrentLevel()
	{
		return currentLevel;
	}

	public int KillsNeededToLevel () {
		UpgradeInfo next = GetUpgradeInfo (currentLevel + 1);
		// Returns 0 at the top level because there is no next level.
		if (next == null) {
			return 0;
		}
		// Example: killsNeeded 10 with 4 kills so far gives 6.
		return next.killsNeeded - currentLevelKills;
	}
    public int GetUpgradePriceRubies()
    {
        if (GetUpgradeInfo(currentLevel + 1) != null)
            return GetUpgradeInfo(currentLevel + 1).upgradePriceRubies;
        else
            return 0;
    }

    public float? GetCurrentLevelProgress () {
		UpgradeInfo next = GetUpgradeInfo (currentLevel + 1);
		if (next == null) {
			return null;
		}
		// Example: 4 of 10 kills gives 0.4. Null means there is no next level.
		return (float) currentLevelKills / (float) next.killsNeeded;
	}

    public float GetRadiusMultiplier()
    {
        // At level 0 this and the two getters below return 1, so they leave values unscaled.
        UpgradeInfo current = GetUpgradeInfo(currentLevel);
        if (current != null)
        {
            return current.radiusMultiplier;
        }
        return 1;
    }
    public float GetPowerMultiplier()
    {
        UpgradeInfo current = GetUpgradeInfo(currentLevel);
        if (current != null)
        {
            return current.pwrMultiplier;
        }
        return 1;
    }
    public float GetVisualRadiusMultiplier()
    {
        UpgradeInfo current = GetUpgradeInfo(currentLevel);
        if (current != null)
        {
            return current.visualRadiusMultiplier;
        }
        return 1;
    }

	public int GetExtraClusters () {
		UpgradeInfo current = GetUpgradeInfo (currentLevel);
		if (current != null) {
			return current.extraClusters;
		}
		return 0;
	}

	public float GetReduceReloadTimeBy () {
		UpgradeInfo current = GetUpgradeInfo (currentLevel);
		if (current != null) {
			return current.reduceReloadTimeBy;
		}
		return 0;
	}

	public float GetCritChance () {
		UpgradeInfo current = GetUpgradeInfo (currentLevel);
		if (current != null) {
			return current.critChance;
		}
		return 0;
	}

	public UpgradeInfo GetUpgradeInfo(int level) {
		// Both level 0 and levels past the list return null. With four entries, level 5 returns
		// null.
		if (level == 0 || level > levels.Count) {
			return null;
		}
		return levels[level-1];
	}

	//handler to get keys strings based on grenad tpye
	private int GetIntPref (string subKey, int defaultValue) {
		// Builds keys such as "GrenadeUpgrade.TNT.Level", so each weapon type keeps its own
		// values.
		string key = BASE_KEY + "." + grenadeType.ToString () + "." + subKey;
		return KeychainPrefs.GetInt (key,defaultValue);
	}
	
	private void SetIntPref (string subKey, int value) {
		string key = BASE_KEY + "." + grenadeType.ToString () + "." + subKey;
		KeychainPrefs.SetInt (key, value);
	}
	
	/// <summary>
	/// Clears both the saved values and the in-memory ones, so the getters show level 0 at once.
	/// </summary>
	public void Reset () {
		SetIntPref (LEVEL_KEY, 0);
		SetIntPref (LEVEL_KILLS_KEY, 0);
		currentLevel = 0;
		currentLevelKills = 0;
	}
	
}
