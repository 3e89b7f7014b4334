/*
 * Singleton that holds the run's score, distance and combo level plus the persisted best score,
 * and drives round start and end. ContinuePressed starts a run: a save load on the first game, or
 * a truck reset after game over. PlayerDied updates the best score, reports stats and finished
 * missions, shows the game-over panel, and only then clears the run through ResetGameStats.
 * Scoring calls refresh the Hud. Combo hits build up through CheckCombo and pay coins when a
 * restartable timer runs out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameController : MonoBehaviour {
	public static GameController instance;
	[HideInInspector]
	public int score, distance;
	[HideInInspector]
	public int scoreBestEver;
	public Camera mainGameCamera;
	public string sceneToLoadOnGameOver = "ChaseScene";
	public bool isGameOverState;
	public bool showReset = true;
	
	private string scoreBestEverParam = "scoreBestEverPoints";
	private bool firstGame;
	[HideInInspector]
	public float ComboMultiplier;
	
	public bool justHadGameOver;
	
	public static float timeScale = 1.3f;

	private int comboLevel;

	void Awake() {
		instance = this;
		// The frame rate is capped at 30, and the fixed physics step is raised to 0.03 s on
		// devices UtilScript flags.
		Application.targetFrameRate = 30;

		if(UtilScript.isShittyDevice()) {
			Time.fixedDeltaTime = 0.03f;
		}
		// Best score defaults to 0 and is only raised in PlayerDied.
		scoreBestEver = KeychainPrefs.GetInt(scoreBestEverParam, 0);
		ComboMultiplier = GameParameters.comboMultiplier;
		
		isGameOverState = false;
		firstGame = true;
	}

	public void PlayerDied(){
		SoundManager.instance.PlayMusicOutro();
		MissionManager.Singleton.BroadcastMessage("OnFinishedGames", SendMessageOptions.DontRequireReceiver);
		isGameOverState = true;
		// This comparison must run before ResetGameStats zeroes score; the best score is saved
		// only when it is beaten.
		if(score > scoreBestEver) {
			scoreBestEver = score;
			KeychainPrefs.SetInt(scoreBestEverParam, scoreBestEver);
		}
		if(Menu.instance != null && Menu.instance.scoreLabel != null) {
			Menu.instance.scoreLabel.text = score + "";
		}
		GamingServicesManager.instance.ReportLeaderboardScore(score);
		LifetimeStatsTracker.instance.IncrementGamesPlayed();
		LifetimeStatsTracker.instance.IncrementMetersPlayed(distance);
		LifetimeStatsTracker.instance.IncrementScorePlayed(score);

		int missionsFinished = 0;
		// Null mission slots are skipped when counting finished missions for the round summary.
		foreach(Mission m in MissionManager.Singleton.ActiveMissions) {
			if(m != null && m.IsFinished()) {
				missionsFinished++;
			}
		}
		RoundStatsTracker.instance.FinishedGame(score, distance, missionsFinished);
		
		
		Menu.instance.ShowPauseGameOver(true, score);
		
		// Reporting and the panel above read score and distance, so this reset has to come after
		// them.
		ResetGameStats();
		KeychainPrefs.Save();
		Menu.instance.isInGame = false;
		CoinsStatTracker.instance.EndTracking();
		justHadGameOver = true;
	}

	private IEnumerator ResetStatsDelayed(float wait) {
		yield return new WaitForSeconds(wait);
		Menu.instance.PauseClicked();
		ResetGameStats();
	}

	public void ContinuePressed() {
		// A run restarts only from game over or on the first game; otherwise this call just
		// resumes enemy spawning.
		if(isGameOverState || firstGame){
			SoundManager.instance.StartMusic();
			
			if(firstGame) {
				Truck.instance.ResetHealth();
				SaveGame.instance.Load(false);
			} else {
				Truck.instance.Reset();
			}
			firstGame = false;
			RoundStatsTracker.instance.StartNewGame();
		}
		
		if(EnemyManager.instance != null) {
			EnemyManager.instance.pauseBearSpawning = false;
		}
		isGameOverState = false;
	}

	public void ResetGameStats() {
		score = 0;
		distance = 0;
		comboLevel = 0;
		Hud.UpdateScore(score);
		EnemyManager.instance.ResetEnemies();
		CoinGoblin.truckInstance.Reset();
		if(CoinGoblin.bossInstance != null) {
			CoinGoblin.bossInstance.Reset();
		}
		GrenadeManager.instance.Reset();
		ExplosionManager.instance.Reset();
		CollabDiffusion.instance.Reset();
		LaunchBombs.instance.Reset();
		if(Hud.instance) {
			Hud.instance.Reset();
		}
		ElectricFence.Reset();
		MalletManagerFix.Reset();
		PowerupActive.Reset(true);
	}

	/// <summary>
	/// Restores the static timeScale (1.3 by default), not 1, so play runs faster than real time.
	/// </summary>
	public static void ResetTimeScale() {
		Time.timeScale = timeScale;
	}
	
	public static void PauseTimeScale() {
		Truck.instance.cameraShake.StopShake();
		Time.timeScale = 0f;
	}

	public void ReloadGameScene() {
		Application.LoadLevel(sceneToLoadOnGameOver);
	}

	public void SetDistance(int m) {
		distance = m;
	}
	
	public void SetScore(int points) {
		score = points;
		Hud.UpdateScore(score);
	}
	
	public void ScoreDistance(int meters) {
		distance += meters;
	}
	/// <summary>
	/// Unlike SetScore, this also notifies missions of the points just added.
	/// </summary>
	public void ScorePoints(int points) {
		score += points;
		MissionManager.Singleton.BroadcastMessage("OnScored", points, SendMessageOptions.DontRequireReceiver);
		Hud.UpdateScore(score);
	}
	
	public void BearKilled() {
		ScorePoints((int)GameParameters.bearBasePoints);
	}
	
	public void CheckCombo(GameObject lastCombo) {
		// Each hit raises the level by one, capped at 10.
		comboLevel = Mathf.Min(comboLevel+1,10);
		// Stopping it by name cancels the pending payout, so the timer always counts from the
		// latest hit.
		StopCoroutine("ComboTimer");
		StartCoroutine("ComboTimer", lastCombo);
	}
	
	IEnumerator ComboTimer(GameObject lastCombo) {
		yield return new WaitForSeconds(GameParameters.comboTimeLimit);
		// Pays out only from level 3 upward: for example, level 4 with ComboMultiplier 1.5 gives
		// (int)6 coins. The level returns to 0 either way.
		if(comboLevel > 2 && Hud.instance != null) {
			CoinManager.instance.AddCoins((int)(comboLevel * ComboMultiplier));	
			CoinManager.instance.DropCoinHelper(lastCombo.transform.position, (int)(comboLevel * ComboMultiplier), CoinManager.DropStyle.Phys, 1f, null, 0.4f);
			Hud.instance.ShowComboPopup(lastCombo.transform.position, comboLevel);	
		}
		comboLevel = 0;
	}

}
