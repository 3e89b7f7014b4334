/*
 * Runs one level session from start to result. Awake registers the controller and finds or loads
 * the HUD. StartGame picks the world music, then InitLevel loads the level details (switching to
 * the elite variant), the best score, an optional daily reward bird and every Target.
 * StartAferCountDown sets the targets going and may start a countdown. Targets then call back
 * through ReportDeath, ReportEscape and the other Report methods, which decide success or failure.
 * GameFinished sets gamePlayOver so only the first outcome counts, and MissionOver and the HUD
 * result screen follow after a delay, with progress saved in KeychainPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


public class KittensGameController : MonoBehaviour
{
	/// <summary>
	/// KeychainPrefs keys: the two prefixes are joined with levelDetails.GetLevelKey(false) to give
	/// one entry per level, while STARS_2_DATE holds a single running total of stars across levels.
	/// </summary>
	public const string STARS_PREFIX = "Stars4Lvl";
	public const string STARS_2_DATE = "Stars2Date";
	public const string HIGH_SCORE_PREFIX = "bestHS4Lvl";
	/// <summary>
	/// Set by GameFinished once a result is decided; MissionFailed, MissionDailyRewardFailed,
	/// CompleteDailyReward and MissionSucceededDelayed return early when it is set, so a later
	/// report cannot override the first outcome.
	/// </summary>
	public bool gamePlayOver;
	private Gun gun;
	/// <summary>
	/// Normal speed restored by ResetTimeScale; FocusTimeScale is the slowed speed used while Focus
	/// is active.
	/// </summary>
	public const float timeScale = 1.0f;
	private const float FocusTimeScale = 0.35f;
	[HideInInspector]
	public int score = 0;
	[HideInInspector]
	public int distance = 0;
	[HideInInspector]
	public int scoreBestEver = 0;
	[HideInInspector]
	public bool missionSucceeded = false;
	[HideInInspector]
	public List<EliteElement> elites = new List<EliteElement>();
	[HideInInspector]
	public List<NonEliteElement> nonelites = new List<NonEliteElement>();
	[HideInInspector]
	public List<EnviroAnimation> enviroAnimations = new List<EnviroAnimation>();
	public LevelDetails levelDetails;
	private InGameHud hud;
	[HideInInspector]
	public bool gameVisible;
	[HideInInspector]
	public bool inGame;
	[HideInInspector]
	public Target dailyRewardTarget;
	[HideInInspector]
	public bool failVOPplayed = false;
	[HideInInspector]
	public bool isFocusing;
	/// <summary>
	/// Filled by RefreshTargets; most loops test each entry with if (t) because Unity objects in it
	/// can be destroyed while still listed.
	/// </summary>
	private List<Target> allTargets = new List<Target>();
	/// <summary>
	/// Raised together with numKills on each acceptable kill and compared with
	/// levelDetails.minRequiredKills.
	/// </summary>
	private int requiredKilledSoFar = 0;
	private float gameStartTime = 0;
	private bool firstShot = true;
	private int numShots = 0;
	private int numKills = 0;
	private int numHeadShots = 0;
	/// <summary>
	/// Lets ReportEscape fail the mission only for the first escape reported.
	/// </summary>
	private bool escapeReported = false;
	/// <summary>
	/// Built in InitLevel, e.g. a normal-mode level named "Shoot" gives "ShootNModeFails"; it
	/// counts failures and is logged when the level is first won.
	/// </summary>
	private string levelTrackingKey = null;
	[HideInInspector]
	public string killedInnocentMsg = "Killed an innocent!";
	/// <summary>
	/// The member name, via ToString, is what MissionFailed logs to StatsTracking, and the member
	/// also selects the HUD message.
	/// </summary>
	enum FailType
	{
		OUT_OF_TIME = 0,
		SHOT_INNOCENT,
		TARGET_ESCAPED,
		NOT_ENOUGH_KILLS,
		WRONG_PLACE,
		NEED_ENVIRO_KILL,
		KILL_AFTER_PANIC,
		PROTECTANT_KILLED,
		ENVIRO_MISSED,
		KILL_AFTER_INJURE
	}

	void Awake()
	{

		Screen.sleepTimeout = 360;

		ObjectBroker.Register(this);
		Application.targetFrameRate = 30;

		// Reparented to null so the keeper sits at the scene root.
		GameObject commonKeeper = DontDestroy.AddIfNeeded("Common", "CommonKeeper");
		commonKeeper.transform.parent = null;

		// Uses a HUD already in the scene if one exists, otherwise instantiates the "aHUD" prefab
		// from Resources.
		GameObject inGameUI = GameObject.Find("anInGameUI");
		if (inGameUI != null) {
			hud = inGameUI.GetComponent<InGameHud>();
		} else {
			GameObject go = (GameObject)Resources.Load("aHUD");
			GameObject inGameCanvas = Instantiate(go) as GameObject;
			hud = inGameCanvas.GetComponent<InGameHud>();
		}
	}

	void Start()
	{
		gun = ObjectBroker.Get<Gun>();
	}

	void InitLevel()
	{
		levelDetails = ObjectBroker.Get<LevelDetails>();
		// In elite mode the elite variant replaces the details when one is assigned; isElite is
		// set either way, so with no variant the normal details object itself gets flagged elite.
		if(LoadNextLevel.eliteMode) {
			if (levelDetails.eliteLevelDetails != null) {
				levelDetails = levelDetails.eliteLevelDetails;
			}
			levelDetails.isElite = true;
		}

		levelTrackingKey = levelDetails.name + ((levelDetails.isElite) ? "EMode": "NMode") + "Fails"; 
		Debug.Log("Using LevelDetails: " + levelDetails.name);
		if (levelDetails == null) {
			Debug.LogError("No level details object found, you should add one to this scene");
		} else {
			// Best score is read under the non-elite-flag level key, the same key
			// MissionSucceededDelayed writes.
			scoreBestEver = KeychainPrefs.GetInt(HIGH_SCORE_PREFIX + levelDetails.GetLevelKey(false), 0);
		}

		RefreshDailyReward();
		RefreshTargets();
	}

	/// <summary>
	/// Only on a daily reward level: spawns the bird and wires its waypoints. The start waypoint
	/// comes from the scene, or else from children of a newly instantiated waypoint prefab, where
	/// the last tagged child found wins. Escape waypoints are every object tagged
	/// BirdEscapeWayPoint at this point.
	/// </summary>
	void RefreshDailyReward()
	{

		if (DailyRewardManager.instance != null && DailyRewardManager.instance.IsDailyRewardLevel(levelDetails)) {
			GameObject birdTarget = Instantiate(DailyRewardManager.instance.birdiePrefab) as GameObject;
			birdTarget.name = "DailyRewardBird";
			dailyRewardTarget = birdTarget.GetComponentInChildren<Target>();
			
			GameObject waypointContainer = GameObject.FindGameObjectWithTag("BirdStartWayPoint");
			if(waypointContainer == null) {
				GameObject wpCont = Instantiate(DailyRewardManager.instance.birdieWaypointsPrefab) as GameObject;
				foreach(Transform t in wpCont.transform) {
					if(t.gameObject.tag == "BirdStartWayPoint") {
						waypointContainer = t.gameObject; 
					}
				}
			}
			
			if(waypointContainer != null) {
				dailyRewardTarget.waypointMover.firstWayPoint = waypointContainer.GetComponent<VehicleWaypointController>();
				
				
				GameObject[] escapePoints = GameObject.FindGameObjectsWithTag("BirdEscapeWayPoint");
				List<VehicleWaypointController> wayList = new List<VehicleWaypointController>();
				foreach(GameObject point in escapePoints) {
					wayList.Add(point.GetComponent<VehicleWaypointController>());
				}
				dailyRewardTarget.waypointMover.escapeWayPointList = wayList.ToArray();
			} else {
				Debug.LogError("Couldn't find way point tagged 'BirdStartWayPoint' in the daily reward waypoint list"); 
			}
		}
	}

	/// <summary>
	/// The first shot of the session switches the music loop. On daily reward levels each shot
	/// spends one of the bird's shots, and when they reach zero the bird flees and
	/// CheckBirdCondition decides the outcome.
	/// </summary>
	public void ShotFired()
	{
		if (firstShot) {
			SoundManager.instance.SwitchToLoop2();
			firstShot = false;
		}

		if (DailyRewardManager.instance != null && dailyRewardTarget != null) {
			DailyRewardManager.instance.shotsRemaining--;

			if(DailyRewardManager.instance.shotsRemaining == 0) {
				FlyBirdAway();
				StartCoroutine(CheckBirdCondition());
			}
		}

		numShots++;
		hud.ShotFired();
	}

	/// <summary>
	/// Waits five frames before reading isDead, giving the final shot time to register a kill; if
	/// the bird is still alive, the daily reward fails with a random config phrase.
	/// </summary>
	IEnumerator CheckBirdCondition()
	{
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		
		if(dailyRewardTarget.isDead == false) {
			Debug.Log("Shots used up, bird not dead, show fail");
			MissionDailyRewardFailed(RandomUtil.Rnd(GameConfig.instance.dailyRewardFail));
		} else {
			Debug.Log("Shots used up, bird is dead, success should come up");
		}
	}

	void FlyBirdAway()
	{
		if (dailyRewardTarget) {
			dailyRewardTarget.JustRunForEscapePoint();
		}
	}

	/// <summary>
	/// Appends every Target currently in the scene; the list is not cleared, so each call adds all
	/// of them again.
	/// </summary>
	public void RefreshTargets()
	{
		UnityEngine.Object[] temp = FindObjectsOfType(typeof(Target));
		foreach (UnityEngine.Object obj in temp) {
			Target t = (Target)obj;
			allTargets.Add(t);
		}
	}

	/// <summary>
	/// Music is chosen from the broker's LevelDetails because levelDetails is only set by InitLevel
	/// below; worlds other than 1–3 load no new track before StartMusic.
	/// </summary>
	public void StartGame()
	{
		switch (ObjectBroker.Get<LevelDetails>().world) {
		case 1:
			SoundManager.instance.LoadRandomMusic("World1");
			break;
		case 2:
			SoundManager.instance.LoadRandomMusic("World2");
			break;
		case 3:
			SoundManager.instance.LoadRandomMusic("World3");
			break;
		}
		SoundManager.instance.StartMusic();

		gameVisible = true;
		InitLevel();
	}
	
	/// <summary>
	/// Resets the accelerometer baseline, stamps gameStartTime (used by the timer and
	/// ScoreBasicMission) and tells every live target to start.
	/// </summary>
	public void StartAferCountDown()
	{
		// recalibrate here to rest the accelerometer
		gun.ReCalibrate();
		gun.EnableCrosshairs();
		hud.GunEnabeld();
		
		gameStartTime = Time.time;

		foreach (Target t in allTargets) {
			if (t) {
				t.DoYourThing();
			}
		}

		inGame = true;
		
		if (levelDetails.timeLimit > 0 && dailyRewardTarget == null) {
			// Started by name so the StopCoroutine("StartLevelTimer") calls in the result paths
			// can stop it, since Unity only stops string-started coroutines by name.
			StartCoroutine("StartLevelTimer");
		}
	}

	/// <summary>
	/// Two decimal places for the countdown text.
	/// </summary>
	string format = "{0:0.00}";
	
	/// <summary>
	/// Refreshes the countdown every 0.1 s: with timeLimit 30 and 12.34 s elapsed it shows "17.66".
	/// When time runs out, the branches below decide the result from the kill rules in
	/// levelDetails.
	/// </summary>
	IEnumerator StartLevelTimer()
	{
		while (Time.time - gameStartTime < levelDetails.timeLimit) {
			hud.timelimitCountdown.text = UtilScript.FormatFloat(levelDetails.timeLimit - (Time.time - gameStartTime), format);
			yield return new WaitForSeconds(0.1f);
		}
		
		// Enough required kills gives three stars and 50 points per kill, e.g. 4 kills score 200.
		if (levelDetails.minRequiredKills > 0 && requiredKilledSoFar >= levelDetails.minRequiredKills) {
			MissionOver();
			MissionSucceeded(3, requiredKilledSoFar * 50);
		} else if (levelDetails.minRequiredKills > 0 && requiredKilledSoFar < levelDetails.minRequiredKills) {
			MissionFailed(FailType.NOT_ENOUGH_KILLS);
		} else if (!levelDetails.scoreByKills) {
			MissionFailed(FailType.OUT_OF_TIME);
		} else {
			MissionOver();
			Debug.Log("Had this many kills: " + numKills + ", shots: " + gun.shotsTaken + ", need at least " + levelDetails.killsFor1Star + ", accuracy = " + Accuracy());
			// Score is kills × 2 plus accuracy × 25: 10 kills from 20 shots gives 20 + 12.5,
			// truncated to 32.
			int thisScore = (int)((numKills * 2) + (Accuracy() * 25));
			
			if (numKills >= levelDetails.killsFor3Stars) {
				MissionSucceeded(3, thisScore);
			} else if (numKills >= levelDetails.killsFor2Stars) {
				MissionSucceeded(2, thisScore);
			} else if (numKills >= levelDetails.killsFor1Star) {
				MissionSucceeded(1, thisScore);
			} else {
				MissionFailed(FailType.NOT_ENOUGH_KILLS);
			}
		}
	}
	
	/// <summary>
	/// Kills per shot, using the gun's shotsTaken count rather than numShots.
	/// </summary>
	float Accuracy()
	{
		return (float)numKills / (float)gun.shotsTaken;
	}

	/// <summary>
	/// Tears the session down: sounds stop, the HUD hides, both flags clear, live targets stop, and
	/// prefs are flushed with KeychainPrefs.Save.
	/// </summary>
	void MissionOver()
	{
		SoundList.instance.KillAllSounds();
		hud.HideHUD();

		inGame = false;
		gameVisible = false;

		foreach (Target t in allTargets) {
			if (t) {
				t.StopYourThing();
			}
		}

		KeychainPrefs.Save();
	}

	/// <summary>
	/// Returns false without acting on daily reward levels or when a result already exists; true
	/// means the failure was applied, which ReportEnviroMissed uses to play its VO only once.
	/// </summary>
	bool MissionFailed(FailType failReason)
	{
		if (dailyRewardTarget != null) {
			return false;
		}

		if (gamePlayOver)
			return false;

		StopCoroutine("StartLevelTimer");
		GameFinished(false);

		// Failure count per level and mode, later logged as the fails before the first win.
		int numFails = KeychainPrefs.GetInt(levelTrackingKey, 0);
		KeychainPrefs.SetInt(levelTrackingKey, numFails + 1);

		switch (failReason) {
		case FailType.OUT_OF_TIME:
			StatsTracking.logEvent(levelDetails.name, levelDetails.isElite ? "EliteMode" : "NormalMode", "OutOfTime");
			break;
		default:
			break;
		}

		string msg = string.Empty;
		switch (failReason) {
		case FailType.NOT_ENOUGH_KILLS:
			msg = "You can do better! Need at least " + levelDetails.minRequiredKills + " kills.";
			break;
		case FailType.OUT_OF_TIME:
			msg = "You Ran out of Time";
			break;
		case FailType.SHOT_INNOCENT:
			msg = killedInnocentMsg;
			break;
		case FailType.TARGET_ESCAPED:
			msg = "Target Escaped!";
			break;
		case FailType.WRONG_PLACE:
			msg = "Killed him in wrong place!";
			break;
		case FailType.NEED_ENVIRO_KILL:
			msg = "Must kill him with environment object!";
			break;
		case FailType.KILL_AFTER_PANIC:
			msg = "Must kill him after he panics!";
			break;
		case FailType.PROTECTANT_KILLED:
			msg = "The guy you were protecting got killed!";
			break;
		case FailType.ENVIRO_MISSED:
			msg = "Missed your opportunity!";
			break;
		case FailType.KILL_AFTER_INJURE:
			msg = "Make him hurt before killing him!";
			break;
		}
		
		StatsTracking.logEvent(levelDetails.name, (levelDetails.isElite ? "EliteMode" : "NormalMode") + "FAIL", failReason.ToString());
		
		// Out-of-time waits a fixed 2 s; other reasons wait levelDetails.delayOnGameOver before
		// MissionOver and the fail screen.
		StartCoroutine(ExecuteDelayed(delegate {
			MissionOver();
		}, failReason == FailType.OUT_OF_TIME));
		
		StartCoroutine(ExecuteDelayed(delegate {
			hud.ShowFailed(msg);
		}, failReason == FailType.OUT_OF_TIME));

		return true;
	}
	
	/// <summary>
	/// Daily reward failure: unlike MissionFailed it is not blocked by dailyRewardTarget and does
	/// not add to the fail count.
	/// </summary>
	void MissionDailyRewardFailed(string msg)
	{
		if (gamePlayOver)
			return;
		
		StopCoroutine("StartLevelTimer");
		GameFinished(false);
		
		StatsTracking.logEvent(levelDetails.name, "DailyReward", "OutOfAmmo");
		
		StartCoroutine(ExecuteDelayed(delegate {
			MissionOver();
		}, false));
		
		StartCoroutine(ExecuteDelayed(delegate {
			hud.ShowFailed(msg, true, true);
		}, false));
	}

	/// <summary>
	/// Plays the win or fail outro, sets gamePlayOver and lowers the scope; callers schedule
	/// MissionOver afterwards.
	/// </summary>
	void GameFinished(bool success)
	{
		if (success) {
			Debug.LogError("Play win outro");
			StatsTracking.logEvent("MissionSucceeded", "Level", levelDetails.name);
			SoundManager.instance.PlayMusicOutro();
		} else {
			Debug.LogError("Play FAIL outro");
			StatsTracking.logEvent("MissionFailed", "Level", levelDetails.name);
			SoundManager.instance.PlayMusicOutro2();
		}
		
		gamePlayOver = true;
		gun.BringOutScope(false);
	}
	
	/// <summary>
	/// missionSucceeded is set even on daily reward levels, but they return before any scoring; the
	/// bird's result goes through CompleteDailyReward instead.
	/// </summary>
	void MissionSucceeded(int numStars, int s)
	{
		missionSucceeded = true;
		Debug.Log("MissionSucceeded reported");

		if (dailyRewardTarget != null) {
			return;
		}

		StartCoroutine(MissionSucceededDelayed(numStars, s));
	}

	/// <summary>
	/// Yields one frame first, so if a failure set gamePlayOver in the meantime the success is
	/// dropped.
	/// </summary>
	IEnumerator MissionSucceededDelayed(int numStars, int s)
	{
		yield return null;

		if (gamePlayOver) {
			yield break;
		}

		StopCoroutine("StartLevelTimer");

		StartCoroutine(CatCheer());

		score = s;
		string levelKeyToUse = levelDetails.GetLevelKey(false);
		// Best score and leaderboard update only when this score beats the stored best.
		if (score > scoreBestEver) {
			scoreBestEver = score;
			KeychainPrefs.SetInt(HIGH_SCORE_PREFIX + levelKeyToUse, scoreBestEver);
			if (GamingServicesManager.instance != null) {
				GamingServicesManager.instance.ReportLeaderboardScore(score);
			}
		}

		int prevStars = KeychainPrefs.GetInt(STARS_PREFIX + levelKeyToUse, 0);

		StoreItem reward = null;
		int rewardAmount = 0;
		// Stars only ever rise. On the first clear (prevStars 0) coins are awarded and progression
		// logged; the running total grows by the gain, e.g. 1 stored and 3 earned adds 2.
		if (numStars > prevStars) {
			StatsTracking.logEvent(levelDetails.name, (levelDetails.isElite) ? "EliteMode" : "NormalMode", "WonFirstTime");
			StatsTracking.logEvent(levelDetails.name, ((levelDetails.isElite) ? "EliteMode" : "NormalMode") + "_FAILS_B4_WIN",  KeychainPrefs.GetInt(levelTrackingKey, 0).ToString());
			if (SessionMHandler.Instance != null) {
				StartCoroutine(ExecuteDelayed(delegate {
					SessionMHandler.Instance.LogAction("complete_new_level");
				}, false));
			}

			if (prevStars == 0) {
				rewardAmount = levelDetails.rewardAmount;
				InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Coins, levelDetails.rewardAmount, InventoryManager.TransactionType.Earned, true);
				
				if (!levelDetails.isElite)
				{
					if (levelDetails.name == "Shoot")
						Yerdy.StartPlayerProgression("Normal", levelDetails.name);
					else
						Yerdy.LogPlayerProgression("Normal", levelDetails.name);
				}
				else
				{
					// Counts elite levels cleared for the first time; the first clear starts the
					// progression track and later ones log to it.
					string EliteLevelsCompletedKey = "KittenGameController.EliteLevelsCompletedKey";
					int count = KeychainPrefs.GetInt(EliteLevelsCompletedKey, 0);
					count++;
					KeychainPrefs.SetInt(EliteLevelsCompletedKey, count);
					if (count == 1)
						Yerdy.StartPlayerProgression("EliteLevelsCompleted", count.ToString());
					else
						Yerdy.LogPlayerProgression("EliteLevelsCompleted", count.ToString());
				}
			}
			
			int starsToDate = KeychainPrefs.GetInt(STARS_2_DATE, 0);
			starsToDate += numStars - prevStars;
			KeychainPrefs.SetInt(STARS_2_DATE, starsToDate);
			KeychainPrefs.SetInt(STARS_PREFIX + levelKeyToUse, numStars);
		} else {
			StatsTracking.logEvent(levelDetails.name, (levelDetails.isElite) ? "EliteMode" : "NormalMode", "WonExtraTime");
		}
		
		StatsTracking.logEvent(levelDetails.name, (levelDetails.isElite) ? "EliteModeShots" : "NormalModeShots", numShots.ToString());
		StatsTracking.logEvent(levelDetails.name, (levelDetails.isElite) ? "EliteModeHeadShots" : "NormalModeHeadShots", numHeadShots.ToString());

		GameFinished(true);
		if (SessionMHandler.Instance != null) {
			StartCoroutine(ExecuteDelayed(delegate {
				SessionMHandler.Instance.LogAction("play_level");
			}, false));
		}

		StartCoroutine(ExecuteDelayed(delegate {
			MissionOver();
		}, false));
		
		StartCoroutine(ExecuteDelayed(delegate {
			hud.ShowSucceeded(reward, rewardAmount);
		}, false));
	}

	/// <summary>
	/// WaitForSeconds uses scaled time: cages burst after 1.1 s, then cat targets cheer 0.7 s
	/// later.
	/// </summary>
	IEnumerator CatCheer()
	{
		yield return new WaitForSeconds(1.1f);
		foreach (EnviroAnimation env in enviroAnimations) {
			if (env.type == EnviroAnimation.EnviroType.CAGE) {
				env.DoExplosion();
			}
		}

		yield return new WaitForSeconds(0.7f);
		foreach (Target t in allTargets) {
			if (t && t.targetVisuals && t.targetVisuals.animalType == TargetVisuals.Animal.CAT && t) {
				t.PlayCheer();
			}
		}
	}

	/// <summary>
	/// Daily reward success: completes the reward with the manager, then follows the same delayed
	/// MissionOver and screen pattern as the other results.
	/// </summary>
	void CompleteDailyReward()
	{
		if (gamePlayOver)
			return;
		
		if (DailyRewardManager.instance != null) {
			DailyRewardManager.instance.CompleteDailyReward();
		}
		
		GameFinished(true);

		StatsTracking.logEvent(levelDetails.name, "DailyReward", "Won");
		Yerdy.LogFeatureUse("Daily Bird Hit");
		
		StartCoroutine(ExecuteDelayed(delegate {
			MissionOver();
		}, false));
		
		StartCoroutine(ExecuteDelayed(delegate {
			hud.ShowDailyReward();
		}, false));
	}

	/// <summary>
	/// Stars come from elapsed time against the level thresholds; score is 1000 divided by seconds
	/// played plus 10 per headshot, e.g. 20 s and 2 headshots give 50 + 20 = 70.
	/// </summary>
	void ScoreBasicMission()
	{
		float playTime = Time.time - gameStartTime;
		int numStars = 0;
		if (playTime <= levelDetails.timeFor3Stars) {
			numStars = 3;
		} else if (playTime <= levelDetails.timeFor2Stars) {
			numStars = 2;
		} else {
			numStars = 1;
		}

		MissionSucceeded(numStars, (int)((1.0f / playTime) * 1000) + (numHeadShots * 10));
	}
	
	/// <summary>
	/// Both waits are in scaled time, so a slowed or paused Time.timeScale stretches the delay.
	/// </summary>
	private IEnumerator ExecuteDelayed(Action action, bool timeRanOut)
	{
		if (timeRanOut) {
			Debug.Log("Time ran out");
			yield return new WaitForSeconds(2.0f);
		} else {
			Debug.Log("Wait " + levelDetails.delayOnGameOver + " seconds before game over screen");
			yield return new WaitForSeconds(levelDetails.delayOnGameOver);
		}

		action();
	}

	public void TpmKilled()
	{
		StartCoroutine(hud.PlaySpeechBubble(GameConfig.instance.hitTpmCharacterPhrase, false, true));
	}

	private void PlayKittenComment(string s, bool lookupVO = false)
	{
		StartCoroutine(hud.PlaySpeechBubble(s, lookupVO, false));
	}

	/// <summary>
	/// Steps through the bad-guy phrases in order using the shared static GameConfig.badGuyIdx,
	/// wrapping to 0 after the last.
	/// </summary>
	private void PlayNextKittenCommentBadGuy(bool lookupVO = false)
	{
		StartCoroutine(hud.PlaySpeechBubble(GameConfig.instance.hitBadGuyPhrases[GameConfig.badGuyIdx++], lookupVO));
		if (GameConfig.badGuyIdx >= GameConfig.instance.hitBadGuyPhrases.Length) {
			GameConfig.badGuyIdx = 0;
		}
	}

	private IEnumerator ReenableVO(float wait)
	{
		yield return new WaitForSeconds(wait);
		voEnabled = true;
	}

	/// <summary>
	/// Throttles innocent-kill VO: cleared on such a kill and set again 1.5 s later by ReenableVO.
	/// </summary>
	bool voEnabled = true;
	/// <summary>
	/// The daily reward bird short-circuits into CompleteDailyReward. Otherwise an acceptable kill
	/// counts toward the totals, and any dead innocent among all targets fails the mission. Each
	/// dead required target must also meet its area, environment, panic and injury conditions.
	/// </summary>
	public void ReportDeath(Target targetKilled, bool headShot, bool isSpooked)
	{
		if (targetKilled.isDailyRewardTarget) {
			PlayKittenComment(RandomUtil.Rnd(GameConfig.instance.hitBirdPhrases));
			CompleteDailyReward();
			return;
		}

		if (targetKilled.acceptableDeath) {
			requiredKilledSoFar++;
			numKills++;
			if (headShot) {
				numHeadShots++;
			}

			PlayNextKittenCommentBadGuy(true);
		} else if (targetKilled.acceptableDeath == false && voEnabled) {
			voEnabled = false;
			StartCoroutine(ReenableVO(1.5f));
			SoundList.PlaySoundDelayed(SoundList.voKillInnocent, 0.5f, 1.0f);
			PlayKittenComment(RandomUtil.Rnd(GameConfig.instance.hitGoodGuyPhrases));
		}
		
		bool someRequiredStillLeft = false;
		foreach (Target t in allTargets) {
			if (t.acceptableDeath == false && t.isDead) {
				MissionFailed(FailType.SHOT_INNOCENT);
				return;
			}
			
			if (t.requiredDeath && !t.isDead) {
				someRequiredStillLeft = true;
			} else {
				if (t.requiredDeath && t.mustKillInTargetArea && !t.inTargetArea) {
					MissionFailed(FailType.WRONG_PLACE);
					return;
				}
				
				if (t.requiredDeath && t.mustKillWithEnviro && !t.killedByEnviro) {
					MissionFailed(FailType.NEED_ENVIRO_KILL);
					return;
				}
				
				if (t.requiredDeath && t.mustKillWhenPanicked && !t.gotSpooked) {
					MissionFailed(FailType.KILL_AFTER_PANIC);
					return;
				}

				if (t.requiredDeath && t.mustInjureThenKill && !t.isInjured) {
					MissionFailed(FailType.KILL_AFTER_INJURE);
					return;
				}
			}
		}
		
		// With a kill minimum, success needs every required target dead and enough kills; timed
		// levels also wait until no one is left alive. If everyone is gone without that, the
		// mission fails. Without a minimum, all required targets dead is success; otherwise
		// survivors look for bodies.
		if (levelDetails.minRequiredKills > 0) {
			if (!someRequiredStillLeft && requiredKilledSoFar >= levelDetails.minRequiredKills) {
				if (levelDetails.timeLimit == 0 || !AnyLivingLeft()) {
					ScoreBasicMission();
				}
			} else if (!AnyLivingLeft()) {
				MissionOver();
				MissionFailed(FailType.NOT_ENOUGH_KILLS);
			}
		} else if (!someRequiredStillLeft) {
			// basic mission
			ScoreBasicMission();
		} else {
			ScanForBodies();
		}

	}

	public void ReportEnviroMissed()
	{
		// VO and comment run only when MissionFailed actually applied the failure.
		if (MissionFailed(FailType.ENVIRO_MISSED)) {
			failVOPplayed = true;
			SoundList.PlaySound(SoundList.voMissionFail);

			PlayKittenComment(RandomUtil.Rnd(GameConfig.instance.missedOppPhrases));
		}
	}

	public void ReportProtectantKilled()
	{
		// The phrase plays whether or not MissionFailed accepted the failure.
		MissionFailed(FailType.PROTECTANT_KILLED);
		
		PlayKittenComment(RandomUtil.Rnd(GameConfig.instance.hitGoodGuyPhrases));
	}

	/// <summary>
	/// Distance is measured in x and y only and the bound is strict: with radius 2, a target offset
	/// by (1, 1) has a squared distance of 2 &lt; 4 and is included.
	/// </summary>
	public List<Target> TargetsInRange(Vector3 point, float radius)
	{
		List<Target> result = new List<Target>();
		foreach (Target t in allTargets) {
			if (t) {
				Vector3 a = new Vector3(point.x, point.y, 0);
				Vector3 b = new Vector3(t.transform.position.x, t.transform.position.y, 0);
				float distSquared = (a - b).sqrMagnitude;
				if (distSquared < radius * radius) {
					result.Add(t);
				}
			}
		}
		return result;
	}
	
	/// <summary>
	/// Each living target receives the whole list to check for bodies.
	/// </summary>
	public void ScanForBodies()
	{
		foreach (Target t in allTargets) {
			if (t && t.isDead == false) {
				t.ScanForBodies(allTargets);
			}
		}
	}

	/// <summary>
	/// Targets that reached an escape point alive count as gone, like dead ones.
	/// </summary>
	public bool AnyLivingLeft()
	{
		foreach (Target t in allTargets) {
			if (t && !t.isDead && !t.didReachEscapePointAlive) {
				return true;
			}
		}
		
		return false;
	}

	public void ReportEscape()
	{
		if (!escapeReported) {
			escapeReported = true;
			MissionFailed(FailType.TARGET_ESCAPED);
		}
	}

	/// <summary>
	/// Only timed levels with a kill minimum react, and only once nobody living remains: enough
	/// kills scores the mission, otherwise it fails.
	/// </summary>
	public void ReportNonRequiredEscape()
	{
		if (levelDetails.timeLimit > 0 && levelDetails.minRequiredKills > 0 && !AnyLivingLeft()) {
			if (requiredKilledSoFar >= levelDetails.minRequiredKills) {
				ScoreBasicMission();
			} else {
				MissionOver();
				MissionFailed(FailType.NOT_ENOUGH_KILLS);
			}
		}
	}

	/// <summary>
	/// Every live target except the daily reward bird reacts.
	/// </summary>
	public void GunShotHeard()
	{
		foreach (Target t in allTargets) {
			if (t && !t.isDailyRewardTarget) {
				t.ReactToGunshot();
			}
		}
	}

	/// <summary>
	/// Needs at least one Focusin consumable, spends one, and slows time to 0.35 for
	/// GameConfig.slowMoDuration real seconds.
	/// </summary>
	public void Focus()
	{
		if(InventoryManager.GetConsumableCount(InventoryManager.ComsumableType.Focusin) > 0) {
			Yerdy.LogFeatureUse("KatNip Used");
			StatsTracking.logEvent("KatNip", "Used", levelDetails.name + (levelDetails.isElite ? "Elite" : "Normal"));

			Time.timeScale = FocusTimeScale;
			isFocusing = true;

			StartCoroutine(FocusTimer((float)GameConfig.slowMoDuration));
			StartCoroutine(HeartBeating());
			hud.StartSlowMoCountdown();

			InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Focusin, -1, InventoryManager.TransactionType.Spent, true);
		}
	}

	/// <summary>
	/// Counts real time by dividing deltaTime by timeScale: at 0.35 a frame with deltaTime 0.035
	/// uses up 0.1 s. Nothing counts while paused at 0, and if timeScale is reset to 1 with time
	/// left, it is slowed again. The music volume read here is taken before HeartBeating lowers it.
	/// </summary>
	public IEnumerator FocusTimer(float duration)
	{
		float musicVol = 1.0f;
		if(SoundManager.instance.musicSource != null) {
			musicVol = SoundManager.instance.musicSource.volume;
		}

		float timeLeft = duration;
		while (timeLeft > 0) {
			yield return null;

			if (Time.timeScale != 0.0d) {
				timeLeft -= Time.deltaTime / Time.timeScale;
			}

			if (timeLeft > 0 && Time.timeScale == 1.0d) {
				Time.timeScale = FocusTimeScale;
			}
		}

		// Puts back the volume saved before HeartBeating lowered it to 0.05.
		if(SoundManager.instance.musicSource != null) {
			SoundManager.instance.musicSource.volume = musicVol;
		}
		isFocusing = false;
		ResetTimeScale();
	}

	/// <summary>
	/// Drops music to 0.05 and repeats the heartbeat while isFocusing holds; the 0.6 s wait is
	/// scaled, so at 0.35 each beat lands about 1.71 real seconds apart.
	/// </summary>
	public IEnumerator HeartBeating()
	{
		float musicVol = 1.0f;
		if(SoundManager.instance.musicSource != null) {
			musicVol = SoundManager.instance.musicSource.volume;
			SoundManager.instance.musicSource.volume = 0.05f;
		}

		while (isFocusing) {
			SoundManager.instance.PlaySoundFromResources("Sounds/Game/heartbeat", null, true, 1.0f, false, false, 0.9f);
			yield return new WaitForSeconds(0.6f);
		}
	}

	public static void ResetTimeScale()
	{ 
		Time.timeScale = timeScale;
	}

	public static void PauseTimeScale()
	{ 
		Time.timeScale = 0.0f;
	}
}
