/*
 * Snapshots a run in progress into KeychainPrefs when the app is paused, and can restore it into
 * the game's singletons later. A flag key marks whether the snapshot should be used. Save(true)
 * sets the flag and writes every value, Save(false) clears only the flag, and Load returns early
 * unless the flag is 1. Load needs GameController, Menu, EnemyManager, MissionManager,
 * RoadTileManager and Truck to exist.
 */
using UnityEngine;

public class SaveGame : MonoBehaviour {
    public bool useSavedGame = false;

    private static string useSavedParam = "svUse";
    private static string distParam = "svDist";
    private static string scoreParam = "svScor";
    private static string waveParam = "svWave";
    private static string terrainParam = "svTerr";
    public static string sceneParam = "svScene";
    private static string mission1Param = "svMis1";
    private static string mission2Param = "svMis2";
    private static string mission3Param = "svMis3";
    private static string healthParam = "svHlth";
    private static string maxSpeedParam = "svSpeed";

    private int score;
    private int distance;
    private int wave;
    private int mission1Prog;
    private int mission2Prog;
    private int mission3Prog;
    private int health;
    private string terrain;
    private string scene;
    private float speed;

    public static SaveGame instance;

    void Awake()
    {
        // There is no duplicate check, so the last SaveGame to wake becomes instance.
        instance = this;
    }

    public bool IsSavedGamePending()
    {
        return KeychainPrefs.GetInt(useSavedParam, 0) == 1;
    }

    public void DelSavedGame()
    {
        KeychainPrefs.SetInt(useSavedParam, 0);
    }

    public void Load(bool forceTileSwap)
    {
        // With no pending snapshot, nothing is read and the current game state stays untouched.
        if(KeychainPrefs.GetInt(useSavedParam, 0) == 0)
        {
            return;
        }

        distance = KeychainPrefs.GetInt(distParam);
        score = KeychainPrefs.GetInt(scoreParam);
        wave = KeychainPrefs.GetInt(waveParam);
        mission1Prog = KeychainPrefs.GetInt(mission1Param);
        mission2Prog = KeychainPrefs.GetInt(mission2Param);
        mission3Prog = KeychainPrefs.GetInt(mission3Param);
        terrain = KeychainPrefs.GetString(terrainParam);
		scene = KeychainPrefs.GetString(sceneParam);
        health = KeychainPrefs.GetInt(healthParam);
        speed = KeychainPrefs.GetFloat(maxSpeedParam);

        GameController.instance.SetScore(score);
        GameController.instance.SetDistance(distance);
        // Set after SetScore, so the label shows the score as GameController holds it.
        Menu.instance.scoreLabel.text = GameController.instance.score + "";
        EnemyManager.instance.CurrWaveCount = wave;
        // The wave count is set before InitializeWaveDetails runs with the saved maximum speed.
        EnemyManager.instance.InitializeWaveDetails(speed);
        EnemyManager.instance.hasMalletedBear = true;
        
        // missions
        MissionManager.Singleton.ActiveMissions[0].CurAmount = mission1Prog;
        // Indexes 0 to 2 assume at least three active missions, matching what Save wrote.
        MissionManager.Singleton.ActiveMissions[1].CurAmount = mission2Prog;
        MissionManager.Singleton.ActiveMissions[2].CurAmount = mission3Prog;

        // Terrain is applied only on request. Otherwise the saved name is read but not applied.
        if (forceTileSwap)
        {
            RoadTileManager.instance.ForceTerrain(terrain);
        }

        Truck.instance.SetHealth(health);
    }

    public void Save(bool saveToUse)
    {
        if(!saveToUse)
        {
            // Old values stay stored, and clearing the flag is enough to make Load ignore them.
            KeychainPrefs.SetInt(useSavedParam, 0);
            return;
        }

        KeychainPrefs.SetInt(useSavedParam, 1);
        KeychainPrefs.SetInt(scoreParam, GameController.instance.score);
        KeychainPrefs.SetInt(distParam, GameController.instance.distance);
        KeychainPrefs.SetInt(waveParam, EnemyManager.instance.CurrWaveCount);
        KeychainPrefs.SetInt(mission1Param, MissionManager.Singleton.ActiveMissions[0].CurAmount);
        KeychainPrefs.SetInt(mission2Param, MissionManager.Singleton.ActiveMissions[1].CurAmount);
        KeychainPrefs.SetInt(mission3Param, MissionManager.Singleton.ActiveMissions[2].CurAmount);
        KeychainPrefs.SetString(terrainParam, RoadTileManager.instance.lastTerrainName);
		KeychainPrefs.SetString(sceneParam, RoadTileManager.instance.lastSceneName);
        KeychainPrefs.SetInt(healthParam, Truck.instance.health);
        KeychainPrefs.SetFloat(maxSpeedParam, EnemyManager.instance.currMaxSpeed);
    }

    void OnApplicationPause(bool isPaused)
    {
        if (isPaused)
        {
            // Either singleton may be absent, for example in a scene without a game running. Then
            // nothing is saved or flushed.
            if(Menu.instance == null || GameController.instance == null)
            {
                return;
            }
            // A first start or a finished round stores no resumable snapshot, only a cleared flag.
            bool shouldSave = !(Menu.instance.IsFirstStart() || GameController.instance.isGameOverState);
            Save(shouldSave);
            // A round's KeychainPrefs batch holds the snapshot; it must be stored before the app is killed.
            KeychainPrefs.Save();
        }
    }

}
