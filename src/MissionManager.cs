/*
 * Keeps the player's mission level and XP in KeychainPrefs. It clones every mission under the
 * Missions/MissionHolder resource into difficulty pools and fills three active slots, whose
 * difficulties come from the current PlayerLevels entry. Awake registers the instance as
 * Singleton, wires the optional buttons and calls Load, which creates the pools and the
 * ActiveMissions array that the slot and XP methods use. Completing a mission starts IncreaseXP,
 * which animates the bars and passes any overflow to LevelUp; LevelUp's dialog callback restarts
 * IncreaseXP with the remainder. The refresh coroutines poll RunningXPAnimation, and
 * missionsAnimating is cleared when they finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MissionManager : MonoBehaviour
{
	//SINGLETON STUFF
	private static MissionManager _Singleton;
	/// <summary>
	/// When read before Awake has assigned the instance, logs a warning and falls back to a scene
	/// search, logging an error if no manager exists.
	/// </summary>
	public static MissionManager Singleton
	{
		get
		{
			if (_Singleton == null)
			{
				UtilScript.LogWarning("Mission Manager is not set, make sure you're not trying to call it before Awake.");
				
				_Singleton = (MissionManager)FindObjectOfType(typeof(MissionManager));
				if (_Singleton == null)
					UtilScript.LogError("Failed to find MissionManager in scene.");
			}
			
			return _Singleton;
		}
		set { _Singleton = value; }
	}

	[Serializable]
	public class Level
	{
		public int ReqXP;
		public Mission.DifficultyType Slot1;
		public Mission.DifficultyType Slot2;
		public Mission.DifficultyType Slot3;
		public int RewardAmount;
	}

	/// <summary>
	/// Prefs keys that hold the saved mission key for each slot; index i matches ActiveMissions[i]
	/// and the i-th Slot field of a Level.
	/// </summary>
	public static string[] MissionSlotKeys = new string[] { "Mission_Slot1", "Mission_Slot2", "Mission_Slot3" };
	
	public List<GameObject> MissionsLoadedListeners;
	
	//Level
	[SerializeField]
	private int _MissionLevel = 0;
	/// <summary>
	/// Index into PlayerLevels that wraps once the stored level passes the end of the table, so
	/// with 10 levels a stored 23 gives 23 - 2 * 10 = 3. The setter clamps negatives to 0, saves
	/// the raw value and rewrites the level labels.
	/// </summary>
	public int MissionLevel{
		get 
		{
			if (_MissionLevel > PlayerLevels.Length - 1)
			{
				int times = _MissionLevel / PlayerLevels.Length; 
				return _MissionLevel - times * PlayerLevels.Length;
			}
			else
			{
				return _MissionLevel;
			}
		}
		set
		{
			if (value < 0)
				_MissionLevel = 0;
			else
				_MissionLevel = value;

			KeychainPrefs.SetInt("Mission_Level", _MissionLevel);

			foreach (UILabel ll in LevelLabels)
				ll.text = "Level " + DisplayLevel.ToString();
		}
	}

	/// <summary>
	/// One-based level for display, built from the unwrapped stored value, so it keeps counting
	/// after the table wraps.
	/// </summary>
	public int DisplayLevel
	{
		get{ return _MissionLevel + 1; }
	}

	public UILabel[] LevelLabels;
	
	public UISlider[] XPBars;
	
	public UIButton ResetCurrentButton;
	public UIButton GetNewButton;	
	public UIButton ResetAll;

	//XP
	[SerializeField]
	private int _XP = 0;
	/// <summary>
	/// XP within the current level. The setter clamps negatives to 0, saves the value and redraws
	/// the bars through GetXPProgress, which reads PlayerLevels at the current MissionLevel.
	/// </summary>
	public int XP{
		get { return _XP; }
		set
		{
			if (value < 0)
				_XP = 0;
			else
				_XP = value;

			KeychainPrefs.SetInt("Mission_XP", _XP);

			foreach (UISlider us in XPBars)
				us.sliderValue = GetXPProgress;
		}
	}

	/// <summary>
	/// Running total that the IncreaseXP animation is heading for; calls made while an animation
	/// runs add to it.
	/// </summary>
	private int AddXP;
	/// <summary>
	/// True from the start of an XP animation until the animation ends without a level-up, or until
	/// the level-up dialog's callback runs.
	/// </summary>
	public bool RunningXPAnimation;
	/// <summary>
	/// When set, the next Update turns stored XP into levels in one step, with no animation.
	/// </summary>
	public bool UpdateLevelAndXP;
	public float XPIncreaseSpeed = .5f;

	//Lookups
	public Level[] PlayerLevels;
	
	public List<string> HardcodedMissions;	
	/// <summary>
	/// Full starter list, kept before completed entries are filtered out, so that ResetAllMissions
	/// can restore it.
	/// </summary>
	private List<string> HardcodedMissionsCache;

	public Mission[] ActiveMissions;
	
	public List<Mission> EasyMissionPool;
	public List<Mission> MediumMissionPool;
	public List<Mission> HardMissionPool;
	
	public List<Mission> UnavailableEasyMissionPool;
	public List<Mission> UnavailableMediumMissionPool;
	public List<Mission> UnavailableHardMissionPool;
	public AchievementBanner banner;

	/// <summary>
	/// Set by ForceLevelUp, passed to LevelUp when IncreaseXP overflows, and cleared at the end of
	/// IncreaseXP.
	/// </summary>
	private bool forcedLevelUp;
	
	/// <summary>
	/// Each assigned button gets a UIButtonMessage that calls the named method on this object when
	/// clicked. MaxLevelReached is seeded only after Load, so it starts at the loaded level.
	/// </summary>
	public void Awake()
	{
		Singleton = this;
		MissionsLoadedListeners = new List<GameObject>();
		if (ResetCurrentButton)
		{
			UIButtonMessage uibm = ResetCurrentButton.gameObject.AddComponent<UIButtonMessage>();
			uibm.target = gameObject;
			uibm.functionName = "ResetCurrentMissionsOnClick";
			uibm.trigger = UIButtonMessage.Trigger.OnClick;
		}
		if (ResetAll)
		{
			UIButtonMessage uibm = ResetAll.gameObject.AddComponent<UIButtonMessage>();
			uibm.target = gameObject;
			uibm.functionName = "ResetAllMissionsOnClick";
			uibm.trigger = UIButtonMessage.Trigger.OnClick;
		}
		
		if (GetNewButton)
		{
			UIButtonMessage uibm = GetNewButton.gameObject.AddComponent<UIButtonMessage>();
			uibm.target = gameObject;
			uibm.functionName = "GetNewRandomMissionsOnClick";
			uibm.trigger = UIButtonMessage.Trigger.OnClick;
		}
		
		Load();
		
		if (!KeychainPrefs.HasKey("MaxLevelReached"))
			KeychainPrefs.SetInt("MaxLevelReached", _MissionLevel);
	}

	public void Update()
	{
		// Each pass subtracts the level's ReqXP and advances one level. With ReqXP 5 for both
		// levels, XP 12 becomes 7 and then 2, two levels higher. The loop reads PlayerLevels
		// through the wrapped MissionLevel.
		if ((UpdateLevelAndXP) && (KeychainPrefs.HasKey("MaxLevelReached")))
		{
			while (XP >= PlayerLevels[MissionLevel].ReqXP)
			{
				XP = XP - PlayerLevels[MissionLevel].ReqXP;
				MissionLevel = _MissionLevel + 1;
			}
			UpdateLevelAndXP = false;
			foreach (UISlider us in XPBars)
				us.sliderValue = GetXPProgress;
			foreach (UILabel ll in LevelLabels)
				ll.text = "Level " + DisplayLevel.ToString();
			
		}
		
	}

	public float GetXPProgress
	{
		// Share of the current level's requirement: XP 3 against ReqXP 4 gives 0.75. The value can
		// exceed 1 while XP has not yet been turned into levels.
		get { return (float)XP / (float)PlayerLevels[MissionLevel].ReqXP; }
	}

	public void Load()
	{
		// Only starter keys without a completion flag stay queued; RequestNewMission writes that
		// flag when it hands a starter out.
		HardcodedMissions = GameParameters.starterMissions.Value;
		HardcodedMissionsCache = new List<string>();
		HardcodedMissionsCache.AddRange(HardcodedMissions);
		List<string> tempHM = new List<string>();
		for (int i = 0; i < HardcodedMissions.Count; i++)
		{
			if (KeychainPrefs.GetInt("Hardcoded_Complete_" + HardcodedMissions[i], 0) == 0)
				tempHM.Add(HardcodedMissions[i]);
		}
		
		HardcodedMissions = tempHM;
		
		//Load progress
		MissionLevel = KeychainPrefs.GetInt("Mission_Level", 0);
		// XP is set after the level because the XP setter reads that level's ReqXP to draw the
		// bars.
		XP = KeychainPrefs.GetInt("Mission_XP", 0);
		
		//Load missions
		
		GameObject resMissionHolder = Resources.Load("Missions/MissionHolder") as GameObject;
		
		HardMissionPool = new List<Mission>();
		MediumMissionPool = new List<Mission>();
		EasyMissionPool = new List<Mission>();
		
		UnavailableHardMissionPool = new List<Mission>();
		UnavailableMediumMissionPool = new List<Mission>();
		UnavailableEasyMissionPool = new List<Mission>();
		
		ActiveMissions = new Mission[3];
		
		// Each child is cloned under this object and given the child's name back, because
		// FindMissionWithKey matches saved keys against object names. Finished missions go to the
		// unavailable lists, and any difficulty other than Hard or Medium goes to the easy lists.
		// Every clone starts inactive; only slot missions are switched on below.
		for (int i = 0 ; i < resMissionHolder.transform.childCount ; i++)
		{
			Transform child = resMissionHolder.transform.GetChild(i);
			string name = child.name;

			Mission mission = ((GameObject)Instantiate(child.gameObject)).GetComponent<Mission>();
			mission.transform.parent = transform;
			mission.name = name;
			mission.Load();
		
			switch (mission.Difficulty)
			{
			case Mission.DifficultyType.Hard:
				if (mission.IsFinished())
					UnavailableHardMissionPool.Add(mission);
				else
					HardMissionPool.Add(mission);
				break;
			case Mission.DifficultyType.Medium:
				if (mission.IsFinished())
					UnavailableMediumMissionPool.Add(mission);
				else
					MediumMissionPool.Add(mission);
				break;
			default:
				if (mission.IsFinished())
					UnavailableEasyMissionPool.Add(mission);
				else
					EasyMissionPool.Add(mission);
				break;
			}
			mission.gameObject.SetActive(false);
		}
		
		
		// A saved slot is restored by name, searching the unavailable lists too. If the current
		// level gives that slot None, the slot stays empty. A slot with no saved key gets a new
		// mission.
		for (int i = 0 ; i < MissionSlotKeys.Length ; i++)
		{
			if (KeychainPrefs.HasKey(MissionSlotKeys[i]))
			{
				{
					
					Mission.DifficultyType difficulty = Mission.DifficultyType.Easy;
					switch (i)
					{
					case 0:
						difficulty = PlayerLevels[MissionLevel].Slot1;
						break;
					case 1:
						difficulty = PlayerLevels[MissionLevel].Slot2;
						break;
					default:
						difficulty = PlayerLevels[MissionLevel].Slot3;
						break;
					}

					if (difficulty != Mission.DifficultyType.None)
					{
						ActiveMissions[i] = FindMissionWithKey(KeychainPrefs.GetString(MissionSlotKeys[i]), i, true);
						ActiveMissions[i].Load();
					}
				}
			}
			else
			{
				RequestNewMission(i);
			}

			if (ActiveMissions[i])
				ActiveMissions[i].gameObject.SetActive(true);
		}
		
	}
	
	/// <summary>
	/// Moves the slot's current mission into the unavailable list for its difficulty; any
	/// difficulty other than Easy or Medium goes to the hard list. The slot is then filled from the
	/// starter queue first, otherwise at random. A starter is flagged complete as soon as it is
	/// handed out, and if it is already finished a random mission replaces it. The chosen mission
	/// is reset and its key saved; an empty slot saves an empty key.
	/// </summary>
	public void RequestNewMission(int index)
	{
		if (ActiveMissions[index])
		{
			switch (ActiveMissions[index].Difficulty)
			{
			case Mission.DifficultyType.Easy:
				UnavailableEasyMissionPool.Add(ActiveMissions[index]);
				break;
			case Mission.DifficultyType.Medium:
				UnavailableMediumMissionPool.Add(ActiveMissions[index]);
				break;
			default:
				UnavailableHardMissionPool.Add(ActiveMissions[index]);
				break;
			}
			
			ActiveMissions[index].gameObject.SetActive(false);
		}
		
		if (HardcodedMissions.Count > 0)
		{
			ActiveMissions[index] = FindMissionWithKey(HardcodedMissions[0], index);
			KeychainPrefs.SetInt("Hardcoded_Complete_" + HardcodedMissions[0], 1);
			HardcodedMissions.RemoveAt(0);
			
			if (ActiveMissions[index].IsFinished())
				ActiveMissions[index] = GetRandomMission(index);
		}
		else
		{
			ActiveMissions[index] = GetRandomMission(index);
		}
		
		if ((bool)ActiveMissions[index])
		{
			ActiveMissions[index].gameObject.SetActive(true);
			ActiveMissions[index].Reset();
			KeychainPrefs.SetString(MissionSlotKeys[index], ActiveMissions[index].Key);
		}
		else
		{
			KeychainPrefs.SetString(MissionSlotKeys[index], string.Empty);
		}
	}

	/// <summary>
	/// The argument is one-based and the index zero-based, so the level is set to the one before
	/// the target. A full level's ReqXP is then animated, which makes IncreaseXP end in LevelUp.
	/// For a target of 5 the index becomes 3, and the level-up moves it to 4, shown as Level 5.
	/// </summary>
	public void ForceLevelUp(int toLevelOneIdxed)
	{
		forcedLevelUp = true;
		MissionLevel = toLevelOneIdxed - 2;
		StartCoroutine("IncreaseXP",  PlayerLevels[ MissionLevel ].ReqXP);
	}

	public void RefreshMissionsNoDelay(MainMenuMission mission1, MainMenuMission mission2, MainMenuMission mission3)
	{
		mission1.RefreshMission();
		mission2.RefreshMission();
		mission3.RefreshMission();
	}

	/// <summary>
	/// Sets missionsAnimating, which RefreshMissionsSequence clears after the third card has
	/// refreshed.
	/// </summary>
	public void RefreshMissions(MainMenuMission mission1, MainMenuMission mission2, MainMenuMission mission3)
	{
		missionsAnimating = true;
		StartCoroutine(RefreshMissionsSequence(mission1, mission2, mission3));
	}

	public bool SomeMissionFinished()
	{
		for (int i = 0 ; i < ActiveMissions.Length ; i++)
		{
			if ((ActiveMissions[i] != null) && (ActiveMissions[i].IsFinished()))
				return true;
		}
		return false;
	}

	public void SaveActiveMissionsProgress()
	{
		foreach (Mission m in ActiveMissions)
		{
			if (m != null)
				m.Save();
		}
	}

	/// <summary>
	/// Missions marked Lifetime keep their progress across games; every other active mission is
	/// reset.
	/// </summary>
	public void ResetPerGameMissions()
	{
		foreach (Mission m in ActiveMissions)
		{
			if (m != null && !m.Lifetime)
			{
				m.Reset();
			}
		}
	}
	
	public List<Mission> completedMissions = new List<Mission>();
	public bool missionsAnimating = false;

	/// <summary>
	/// After a 1.2 second delay the cards refresh one at a time, with 0.3 seconds between them.
	/// Each card waits until its isIniting clears and no XP animation is running.
	/// </summary>
	IEnumerator RefreshMissionsSequence(MainMenuMission mission1, MainMenuMission mission2, MainMenuMission mission3)
	{
		yield return new WaitForSeconds(1.2f);
		
		mission1.isIniting = true;
		mission2.isIniting = true;
		mission3.isIniting = true;

		mission1.RefreshMission();
		while (mission1.isIniting || RunningXPAnimation)
			yield return new WaitForSeconds(0.1f);
		yield return new WaitForSeconds(0.3f);

		mission2.RefreshMission();
		while (mission2.isIniting || RunningXPAnimation)
			yield return new WaitForSeconds(0.1f);
		yield return new WaitForSeconds(0.3f);

		mission3.RefreshMission();
		while (mission3.isIniting || RunningXPAnimation)
			yield return new WaitForSeconds(0.1f);
		missionsAnimating = false;
	}

	public void RefreshSpecificMission(MainMenuMission aMission)
	{
		missionsAnimating = true;
		StartCoroutine(RefreshSpecificRoutine(aMission));
	}
	
	/// <summary>
	/// Forces the card into its finished state before refreshing it, then waits on the same
	/// conditions as the full sequence.
	/// </summary>
	IEnumerator RefreshSpecificRoutine(MainMenuMission aMission)
	{
		aMission.ForceFinish();
		aMission.RefreshMission();

		while (aMission.isIniting || RunningXPAnimation)
			yield return new WaitForSeconds(0.1f);

		Debug.Log("Done refreshing mission " + aMission.name);
		missionsAnimating = false;
	}

	/// <summary>
	/// The XP reward is the difficulty's enum value plus one, the same formula
	/// CalculateTotalXPFromCurMissions uses. The same amount is added to a lifetime total in prefs.
	/// </summary>
	public void CompleteMission(int index)
	{

		completedMissions.Add(ActiveMissions[index]);
		StartCoroutine("IncreaseXP", (int)ActiveMissions[index].Difficulty + 1);
		KeychainPrefs.SetInt("LIFEtimeXp", KeychainPrefs.GetInt("LIFEtimeXp", 0) + (int)ActiveMissions[index].Difficulty + 1);
	}
	
	/// <summary>
	/// Only one animation runs at a time. A call made during an animation just adds to AddXP and
	/// exits. The running animation applies the larger total when it ends, even though its slider
	/// target was fixed when it started.
	/// </summary>
	public IEnumerator IncreaseXP(int newXP)
	{
		if (!RunningXPAnimation)
			AddXP = XP;
		AddXP += newXP;
		
		if (RunningXPAnimation)
			yield break;

		RunningXPAnimation = true;
		// The slider starts from the first bar's value and climbs XPIncreaseSpeed per real second.
		// It stops at the target, at 1, or after 5 seconds; at 0.5 per second, moving from 0.2 to
		// 0.8 takes 1.2 seconds.
		float curSliderPos = XPBars[ 0 ].sliderValue;
		float lastFrameTime = Time.realtimeSinceStartup;
		float targetSliderPos = (float)AddXP / (float)PlayerLevels[MissionLevel].ReqXP;
		float totalTimeLooping = 0;

		while ( (curSliderPos < targetSliderPos) && (curSliderPos < 1) && (totalTimeLooping < 5) )
		{
			//Calc time since last frame
			float curFrameTime = Time.realtimeSinceStartup;
			float diff = curFrameTime - lastFrameTime;
			lastFrameTime = curFrameTime;

			//Keep a timeout so the animation stops after a few seconds.
			totalTimeLooping += diff;

			curSliderPos += XPIncreaseSpeed * diff;

			if (curSliderPos > targetSliderPos)
				curSliderPos = targetSliderPos;

			if (curSliderPos > 1f)
				curSliderPos = 1f;
			
			foreach (UISlider us in XPBars)
				us.sliderValue = curSliderPos;
			
			yield return new WaitForEndOfFrame();
		}
		
		// On overflow the bar is filled and the remainder passes to LevelUp: XP 3 plus 4 against
		// ReqXP 5 passes 2. RunningXPAnimation then stays true until the dialog callback clears
		// it.
		if (AddXP >= PlayerLevels[MissionLevel].ReqXP)
		{
			int nextXP = AddXP - PlayerLevels[MissionLevel].ReqXP;

			XP = PlayerLevels[MissionLevel].ReqXP;
			LevelUp(nextXP, forcedLevelUp);
		}
		else
		{
			RunningXPAnimation = false;
			XP = AddXP;
		}
		forcedLevelUp = false;
	}
	
	/// <summary>
	/// The dialog shows the new display level as _MissionLevel + 2 because the level has not
	/// advanced yet. The coin reward comes from the current level before it advances. The dialog
	/// callback clears the animation flag and restarts IncreaseXP with the leftover XP, which can
	/// chain further level-ups.
	/// </summary>
	public void LevelUp(int newXP, bool purchasedLevelUp)
	{
		XP = 0;
		Menu.instance.ShowPlayerLevelDialog(
			_MissionLevel + 2, 
			PlayerLevels[MissionLevel].RewardAmount, 
			() => {
				RunningXPAnimation = false;
				StartCoroutine("IncreaseXP", newXP);
				Menu.instance.UpdateNextLevelUnlockPrice();
			});
		
		InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Coins, PlayerLevels[MissionLevel].RewardAmount, InventoryManager.TransactionType.Earned, true); 
		
		MissionLevel = _MissionLevel + 1;
		// Keeps the highest raw level ever reached.
		if (_MissionLevel > KeychainPrefs.GetInt("MaxLevelReached", 0))
			KeychainPrefs.SetInt("MaxLevelReached", _MissionLevel);

		// Levels below 50 log a per-level lifetime event, passing whether the level was earned
		// rather than purchased. Higher levels share one event that carries the level number.
		if (_MissionLevel+1 < 50)
			LifetimeStatsTracker.instance.LogLifetimeEvent("LevelReached_" + (_MissionLevel + 1), !purchasedLevelUp);
		else
			StatsTracking.logEvent("LevelReached_Over50", "levelReached", (_MissionLevel + 1).ToString());

		Debug.Log("Log tapjoy event for level " + MissionLevel);
		// Only a level-up to index 1 on the Google platform reports the plugin action.
		if (MissionLevel == 1 && "Google" == GameConstants.app_platform)
		{
			Debug.Log ("Log tapjoy event for level2");
			TapjoyPlugin.ActionComplete("TAPJOY_ACTION_ID");
		}
		
	}

	/// <summary>
	/// Darts and Plunger need their unlock flag in prefs; every other weapon counts as unlocked.
	/// </summary>
	private bool HasUnlockedWeapon(GrenadeManager.GrenadeType type)
	{
		if (type == GrenadeManager.GrenadeType.Darts)
			return KeychainPrefs.GetInt("UnlockDarts", 0) != 0;
		else if (type == GrenadeManager.GrenadeType.Plunger)
			return KeychainPrefs.GetInt("UnlockPlunger", 0) != 0;
		else
			return true;
	}

	/// <summary>
	/// Picks a random mission for a slot, at the difficulty that the current level assigns to that
	/// slot. It excludes missions already active or already completed, types already held by an
	/// unfinished active mission (except on the retry after a recycle), and missions whose weapon
	/// is locked. Returns null for None.
	/// </summary>
	public Mission GetRandomMission(int index, bool afterRecycle = false)
	{
		Mission.DifficultyType type = Mission.DifficultyType.Easy;
		switch (index)
		{
		case 0:
			type = PlayerLevels[MissionLevel].Slot1;
			break;
		case 1:
			type = PlayerLevels[MissionLevel].Slot2;
			break;
		default:
			type = PlayerLevels[MissionLevel].Slot3;
			break;
		}

		// Class names of unfinished active missions. Candidates of those classes are skipped so
		// that two slots don't hold the same kind, except on the retry after a recycle.
		List<string> curMissionTypeNames = new List<string>();

		foreach (Mission activeMission in ActiveMissions)
		{
			if ((activeMission == null)  )
				continue;
			if (!activeMission.IsFinished() && !afterRecycle) {
				curMissionTypeNames.Add(activeMission.GetType().ToString());
			}
		}

		List<Mission> select = new List<Mission>();

		switch (type)
		{
		case Mission.DifficultyType.Easy:
			foreach (Mission e in EasyMissionPool)
			{
				// A candidate is also skipped when a mission with the same Key is active, when it
				// was completed this session, or when its weapon is locked.
				if (!ArrayContains(ActiveMissions, e) && 
				    !completedMissions.Contains(e) && 
				    !curMissionTypeNames.Contains(e.GetType().ToString()) &&
				    (HasUnlockedWeapon(e.GetWeaponRequired()))
				    )
				{
					select.Add(e);
				}
			}
			break;
		case Mission.DifficultyType.Medium:
			foreach (Mission e in MediumMissionPool)
			{
				if (!ArrayContains(ActiveMissions, e) && 
				    !completedMissions.Contains(e) && 
				    !curMissionTypeNames.Contains(e.GetType().ToString()) &&
				    (HasUnlockedWeapon(e.GetWeaponRequired()))
				    )
				{
					select.Add(e);
				}
			}
			break;
		case Mission.DifficultyType.None:
			return null;
		default:
			foreach (Mission e in HardMissionPool)
			{
				if (!ArrayContains(ActiveMissions, e) && 
				    !completedMissions.Contains(e) && 
				    !curMissionTypeNames.Contains(e.GetType().ToString()) &&
				    (HasUnlockedWeapon(e.GetWeaponRequired()))
				    )
				{
					select.Add(e);
				}
			}
			break;
		}

		if (select.Count > 0)
		{


			// Random.Range with int arguments excludes the upper bound, so the result is always a
			// valid index and every candidate can be picked.
			Mission randomMission = select[ UnityEngine.Random.Range(0, select.Count) ];

			return randomMission;
		} 
		else 
		{
			//Pool is empty, recycle missions

			switch (type)
			{
			case Mission.DifficultyType.Easy:
				EasyMissionPool.AddRange(UnavailableEasyMissionPool);
				UnavailableEasyMissionPool = new List<Mission>();
				
				foreach (Mission e in EasyMissionPool)
				{
					e.Reset();
					e.gameObject.SetActive(false);
				}

				break;

			case Mission.DifficultyType.Medium:
				MediumMissionPool.AddRange(UnavailableMediumMissionPool);
				UnavailableMediumMissionPool = new List<Mission>();
				
				foreach (Mission e in MediumMissionPool)
				{
					e.Reset();
					e.gameObject.SetActive(false);
				}

				break;

			default:
				HardMissionPool.AddRange(UnavailableHardMissionPool);
				UnavailableHardMissionPool = new List<Mission>();
				
				foreach (Mission e in HardMissionPool)
				{
					e.Reset();
					e.gameObject.SetActive(false);
				}

				break;
			}

			// The retry runs once and ignores the one-per-type rule; if nothing is left even then, no
			// mission is returned.
			if (afterRecycle)
				return null;
			return GetRandomMission(index, true);
		}
	}
	
	/// <summary>
	/// Compares by Key rather than by reference, skipping null entries.
	/// </summary>
	private bool ArrayContains(Mission[] arr, Mission m)
	{
		foreach (Mission a in arr)
		{
			if ((a != null) && (m != null) && (a.Key == m.Key))
				return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Resets and saves each occupied slot's progress without changing which missions are active.
	/// </summary>
	public void ResetCurrentMissionsOnClick()
	{
		for (int i = 0 ; i < 3 ; i++)
		{
			if (ActiveMissions[i] == null)
				continue;
			ActiveMissions[i].Reset();
			ActiveMissions[i].Save();
		}
	}

	public void ResetAllMissionsOnClick()
	{
		// ResetAllMissions runs only when Yes is chosen.
		Dialog.Instance.ShowYesNo ("Reset everything?", string.Empty, "Yes", "No", ResetAllMissions, null);
	}
	
	/// <summary>
	/// Restores the starter queue and clears its completion flags, then moves every mission back to
	/// the available pools and resets them all. It then refills the three slots and sets level and
	/// XP to zero. The first three MainMenuMission objects found in the scene are reinitialised, so
	/// the scene needs at least three.
	/// </summary>
	public void ResetAllMissions()
	{
		HardcodedMissions = new List<string>();
		HardcodedMissions.AddRange(HardcodedMissionsCache);
		foreach (string s in HardcodedMissions)
		{
			KeychainPrefs.DeleteKey("Hardcoded_Complete_" + s);
		}

		EasyMissionPool.AddRange(UnavailableEasyMissionPool);
		MediumMissionPool.AddRange(UnavailableMediumMissionPool);
		HardMissionPool.AddRange(UnavailableHardMissionPool);
		
		UnavailableEasyMissionPool = new List<Mission>();
		UnavailableMediumMissionPool = new List<Mission>();
		UnavailableHardMissionPool = new List<Mission>();
		
		for (int i = 0 ; i < ActiveMissions.Length ; i++)
		{
			if (ActiveMissions[i] == null)
				continue;
			switch (ActiveMissions[i].Difficulty)
			{
			case Mission.DifficultyType.Easy:
				EasyMissionPool.Add(ActiveMissions[i]);
				break;
			case Mission.DifficultyType.Medium:
				MediumMissionPool.Add(ActiveMissions[i]);
				break;
			default:
				HardMissionPool.Add(ActiveMissions[i]);
				break;
			}
		}
		
		ActiveMissions = new Mission[3];
		
		foreach (Mission m in EasyMissionPool)
		{
			m.Reset();
			m.gameObject.SetActive(false);
		}
		
		foreach (Mission m in MediumMissionPool)
		{
			m.Reset();
			m.gameObject.SetActive(false);
		}
		
		foreach (Mission m in HardMissionPool)
		{
			m.Reset();
			m.gameObject.SetActive(false);
		}
		
		for (int j = 0 ; j < 3 ; j++)
		{
			RequestNewMission(j);
			
			if ((bool)ActiveMissions[j])
			{
				ActiveMissions[j].gameObject.SetActive(true);
				ActiveMissions[j].Reset();
				KeychainPrefs.SetString(MissionSlotKeys[j], ActiveMissions[j].Key);
			}
			else
			{
				KeychainPrefs.SetString(MissionSlotKeys[j], string.Empty);
			}
		}
		
		MissionLevel = 0;
		XP = 0;
		
		UnityEngine.Object[] missions = FindObjectsOfType(typeof (MainMenuMission));
		
		for (int i = 0 ; i < 3 ; i++)
		{
			((MainMenuMission)missions[i]).Init(false,false);
		}
	}
	
	/// <summary>
	/// Puts the current missions back into the available pools, not the unavailable ones, and draws
	/// three new ones. The array is cleared before drawing, so ArrayContains sees only missions
	/// drawn earlier in this loop, and a previous mission can be drawn again.
	/// </summary>
	public void GetNewRandomMissionsOnClick()
	{
		for (int j = 0 ; j < 3 ; j++)
		{
			if (ActiveMissions[j] == null)
				continue;
			ActiveMissions[j].gameObject.SetActive(false);
			ActiveMissions[j].Reset();
			
			switch (ActiveMissions[j].Difficulty)
			{
			case Mission.DifficultyType.Easy:
				EasyMissionPool.Add(ActiveMissions[j]);
				break;
			case Mission.DifficultyType.Medium:
				MediumMissionPool.Add(ActiveMissions[j]);
				break;
			default:
				HardMissionPool.Add(ActiveMissions[j]);
				break;
			}
		}
		
		ActiveMissions = new Mission[3];
		
		for (int j = 0 ; j < 3 ; j++)
		{
			ActiveMissions[j] = GetRandomMission(j);
			
			if ((bool)ActiveMissions[j])
			{
				ActiveMissions[j].gameObject.SetActive(true);
				ActiveMissions[j].Reset();
				KeychainPrefs.SetString(MissionSlotKeys[j], ActiveMissions[j].Key);
			}
			else
			{
				KeychainPrefs.SetString(MissionSlotKeys[j], string.Empty);
			}
		}

		UnityEngine.Object[] missions = FindObjectsOfType(typeof (MainMenuMission));
		
		for (int i = 0 ; i < 3 ; i++)
		{
			((MainMenuMission)missions[i]).Init(false,false);
		}
	}

	/// <summary>
	/// Sum of the XP the occupied slots would award, using the same difficulty-plus-one formula as
	/// CompleteMission.
	/// </summary>
	public int CalculateTotalXPFromCurMissions()
	{
		int total = 0;

		for (int i = 0 ; i < 3 ; i++)
		{
			if (ActiveMissions[i])
			{
				total += (int)ActiveMissions[i].Difficulty + 1;
			}
		}
		return total;
	}

	/// <summary>
	/// Matches the object name without regard to case. The available pools are searched Easy,
	/// Medium, Hard, then the unavailable ones when allowed. With no match an error is logged and a
	/// random mission for the slot is returned, which can be null.
	/// </summary>
	public Mission FindMissionWithKey(string key, int index, bool allowUnavailable = false)
	{
		key = key.ToLower();

		Mission m = null;
		m = FindMissionWithKey(EasyMissionPool, key);
		if (m != null)
			return m;
		
		m = FindMissionWithKey(MediumMissionPool, key);
		if (m != null)
			return m;
		
		m = FindMissionWithKey(HardMissionPool, key);
		if (m != null)
			return m;

		if (allowUnavailable)
		{
			m = FindMissionWithKey(UnavailableEasyMissionPool, key);
			if (m != null)
				return m;
			
			m = FindMissionWithKey(UnavailableMediumMissionPool, key);
			if (m != null)
				return m;
			
			m = FindMissionWithKey(UnavailableHardMissionPool, key);
			if (m != null)
				return m;
		}

		Debug.LogError("Failed to find mission with key: " + key + ", choosing random mission as backup.");

		return GetRandomMission(index);
	}

	private Mission FindMissionWithKey(List<Mission> missions, string key)
	{
		foreach (Mission m in missions)
		{
			if (m.name.ToLower() == key)
				return m;
		}

		return null;
	}

	/// <summary>
	/// True only when an active, unfinished mission has the key held in NukeMissionKey.
	/// </summary>
	public bool HasNukeMission()
	{
		for(int i = 0; i < 3; i++)
			if(ActiveMissions[i] && ActiveMissions[i].Key == NukeMissionKey && !ActiveMissions[i].IsFinished())
				return true;
		return false;
	}

	public string NukeMissionKey = "UseNuke";


	public void RegisterMissionLoadingListener(GameObject listener)
	{
		MissionsLoadedListeners.Add(listener);
	}

	/// <summary>
	/// Sends the message by name to every registered object; Awake creates the list anew.
	/// </summary>
	public void OnFinishedLoadingMissions()
	{
		foreach (GameObject go in MissionsLoadedListeners)
		{
			go.SendMessage("OnFinishedLoadingMissions");
		}
	}

	/// <summary>
	/// Forwards the finished mission to the banner.
	/// </summary>
	public void FinishedMission(Mission mission){
		banner.MissionComplete(mission);
	}
	
	public void FinishedSessionM(IAchievementData achievement){
		banner.SessionMComplete(achievement);
	}
}
