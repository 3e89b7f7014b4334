/*
 * Describes one level: its scene, text content, reward, win conditions and star thresholds, linked
 * to its neighbours through prevLevel and nextLevel. Progress is read from KeychainPrefs under
 * Stars4Lvl plus the level key, with Elite appended for elite levels. Walking the chain backwards
 * finds the nearest required gun, and walking forwards finds the level whose completion unlocks
 * elites.
 */
using UnityEngine;

public class LevelDetails : MonoBehaviour
{
	public string thisLevelSceneName;
	public LevelDetails nextLevel;
	public LevelDetails prevLevel;
	public int world = 1;
	public bool unlocksPreviousElites;

	// Content
	public string targetPicturePath;
	public string targetName;
	public string targetDescription;
	public string targetBackStory;
	public string levelConditionsDesc;
	public string levelHint;
	
	// Rewards
	public int rewardAmount = 1000;
	
	// Gameplay
	public int minRequiredKills;
	public bool mustKillInTargetArea;
	public bool mustKillWithEnviro;
	public bool mustKillWhenPanicked;
	public float timeLimit;
	
	//Scoring
	public string levelKey;
	public float timeFor3Stars = 2.0f;
	public float timeFor2Stars = 4.0f;
	public int killsFor3Stars = 6;
	public int killsFor2Stars = 4;
	public int killsFor1Star = 2;
	public float delayOnGameOver = 3.8f;
	public GunEquippable requiredGun;
	public bool scoreByKills;
	public LevelDetails eliteLevelDetails;
	public bool isElite;

	public int playCinematicAtStart;

	void Awake()
	{
		ObjectBroker.Register(this);
	}

	public string GetLevelKey(bool appendElite)
	{
		if (isElite || appendElite)
		{
			return levelKey + "Elite";
		}
		else
		{
			return levelKey;
		}
	}

	public bool IsCompleted ()
	{
		if (isElite)
		{
			return KeychainPrefs.GetInt("Stars4Lvl" + GetLevelKey(true), 0) > 0;
		}
		else
		{
			return KeychainPrefs.GetInt("Stars4Lvl" + levelKey, 0) > 0;
		}
	}

	public GunEquippable GetRequiredGun()
	{
		// Walks back through prevLevel until a level sets requiredGun; if no level on the chain
		// sets one, it logs an error and returns null.
		LevelDetails nextLevel = this;
		GunEquippable requiredGun = nextLevel.requiredGun;
		while (requiredGun == null)
		{
			if (nextLevel.prevLevel == null)
			{
				UnityEngine.Debug.LogError("Couldn't find a required gun specified on any ancestral level detail prefab!");
				break;
			}
			nextLevel = nextLevel.prevLevel;
			requiredGun = nextLevel.requiredGun;
		}
		return requiredGun;
	}

	public LevelDetails GetEliteUnlockingLevel()
	{
		if (this.unlocksPreviousElites) { return this; }
		// Returns the first later level flagged unlocksPreviousElites, or the chain's last level
		// when none is flagged: for A to B to C with no flags, A gets C. The result is null only
		// when this level has no nextLevel.
		LevelDetails nextLevel = this.nextLevel;
		while (nextLevel != null && !nextLevel.unlocksPreviousElites)
		{
			if (nextLevel.nextLevel == null) { return nextLevel; }
			nextLevel = nextLevel.nextLevel;
		}
		return nextLevel;
	}

	public bool IsEliteAvailable()
	{
		LevelDetails requiredForElite = GetEliteUnlockingLevel();
		if (requiredForElite == null)
		{
			UnityEngine.Debug.Log("Couldn't find the 'requiredForElite' level for level " + this.name);
			return false;
		}
		if (this.eliteLevelDetails == null) { return false; }
		string stars3Key = "Stars4Lvl" + requiredForElite.GetLevelKey(false);
		return KeychainPrefs.GetInt(stars3Key, 0) > 0;
	}

}
