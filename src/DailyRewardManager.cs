/*
 * Runs a once-per-calendar-day reward system as a persistent singleton. When the network time
 * arrives, it picks a random eligible level for a bird reward and may grant one Focusin
 * consumable. Each claim is recorded as a day-of-year number in KeychainPrefs. Availability checks
 * store the fetched time in currentTime, and consuming a reward writes that same day back, so a
 * check must run before a consume for anything to persist. The bird reward starts with three
 * shots, and dropping shotsRemaining to zero or completing the reward marks it used for the day.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DailyRewardManager : MonoBehaviour {
    private const string DAILY_BIRD_REWARD = "DailyBird";
    private const string DAILY_CATNIP_REWARD = "DailyCatnip";
    private const string FIRST_RUN_KEY = "1StRuN";
    /// <summary>
    /// Set by the first Awake. Later copies destroy themselves, so every caller reaches the one
    /// object kept across scene loads.
    /// </summary>
    public static DailyRewardManager instance;



    /// <summary>
    /// Chosen once and never cleared, so the same level stays the reward target for this object's
    /// lifetime, even through ReInitialize.
    /// </summary>
    private LevelDetails dailyRewardLevel;


    public LevelDetails minLevelToUnlockDailyReward;

    public GameObject birdiePrefab;
    public GameObject birdieWaypointsPrefab;

    public LevelDetails[] allLevelsList;

    private int _shotsRemaining = 3;
    public int shotsRemaining {
        get {
            return _shotsRemaining;
        }
        set {
            _shotsRemaining = value;
            // Any value of zero or below records today's day for the bird reward.
            if (_shotsRemaining <= 0)
            {
                ConsumeDailyReward(DAILY_BIRD_REWARD);
            }
        }
    }

    void Awake() {
        if (DailyRewardManager.instance != null) {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);

        // Initialize runs only when FetchTime raises TimeLoaded, so no level is chosen before the
        // time fetch finishes.
        FetchTime.TimeLoaded += Initialize;
    }


    bool initialized;
    void Initialize()
    {
        if (initialized)
            return;

        initialized = true;

        if (IsRewardAvailableToday(DAILY_BIRD_REWARD, true))
            SelectLevelForReward();

        // The marker is written at the end of each Initialize, so the very first run grants no
        // catnip. Later runs offer it once per day.
        if (KeychainPrefs.HasKey(FIRST_RUN_KEY))
        {
            if (IsRewardAvailableToday(DAILY_CATNIP_REWARD, false))
            {
                Dialog dialog = ObjectBroker.Get<Dialog>();
                if (dialog != null)
                {
                    // The item is granted only when the player presses the button, through the
                    // ConsumeKatnip callback.
                    dialog.ShowOk("Daily Katnip!", "Here's a Katnip for playing today!", "Thanks!", ConsumeKatnip, false);
                }
                else
                {
                    Debug.Log("silently receiving daily catnip");
                    // no dialog available, just silently give the reward
                    ConsumeKatnip();
                }
            }
        }

        KeychainPrefs.SetInt(FIRST_RUN_KEY, 1);
    }

    /// <summary>
    /// Grants the daily catnip reward and marks it as consumed
    /// for the current day
    /// </summary>
    private void ConsumeKatnip()
    {
        InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Focusin, 1, InventoryManager.TransactionType.Earned);
        ConsumeDailyReward(DAILY_CATNIP_REWARD);
    }

    private void SelectLevelForReward() {
        if (dailyRewardLevel != null)
            return;

        List<LevelDetails> availableLevels = new List<LevelDetails>();

        for (int i = 0; i < allLevelsList.Length; i++) {
            LevelDetails level = allLevelsList[i];
            // Eligible levels are non-elite and either completed or first in their chain. An
            // uncompleted level with a prevLevel is skipped.
            if (level != null && !level.isElite) {
                if (level.IsCompleted() || level.prevLevel == null)
                    availableLevels.Add(level);
            }
        }


        dailyRewardLevel = RandomUtil.Rnd(availableLevels);
    }

    public bool IsDailyRewardLevel(LevelDetails levelDetails) {
        // False when shots are used up or no level was picked, for example when the bird reward
        // was unavailable at initialization.
        if (shotsRemaining <= 0 || dailyRewardLevel == null)
            return false;

        return levelDetails.levelKey == dailyRewardLevel.levelKey;
    }

    public LevelDetails GetDailyRewardLevel() {
        if (shotsRemaining <= 0) {
            return null;
        }
        return dailyRewardLevel;
    }

    public void CompleteDailyReward() {
        shotsRemaining = 0;
        
        int rewardAmt = (int)GameConfig.dailyRewardAmt;
        InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Coins, rewardAmt, InventoryManager.TransactionType.Earned);
        SessionMHandler.Instance.LogAction("kill_bird");
    }

    /// <summary>
    /// Checks if the given daily reward has been consumed for the current
    /// calendar day.
    /// </summary>
    /// <param name="rewardKey">Reward key.</param>
    /// <param name="requiresMinLevel">If set to <c>true</c> requires minimum level.</param>
    public bool IsRewardAvailableToday(string rewardKey, bool requiresMinLevel)
    {
        // Returns before fetching the time, so currentTime is not refreshed when the unlock level
        // is incomplete.
        if (requiresMinLevel && !minLevelToUnlockDailyReward.IsCompleted())
            return false;

        currentTime = FetchTime.GetInstance().GetNtpTime();
        string dayRewardKey = "dayOfLast" + rewardKey;

        // DateTime.MinValue means no network time. Checks then return false and consumes write
        // nothing.
        if (currentTime != DateTime.MinValue)
        {
            int lastRewardDay = KeychainPrefs.GetInt(dayRewardKey, -1);
            // Only the day of year is stored. A stored 45 against today's 46 means available, and
            // -1 (never claimed) always differs.
            if (lastRewardDay != currentTime.DayOfYear)
            {
                UtilScript.Log("[DailyRewardMgr] - Daily reward " + rewardKey + " still available for day: " + currentTime.DayOfYear);
                return true;
            }
            else
            {
                UtilScript.Log("[DailyRewardMgr] - Daily reward " + rewardKey + " has been consumed for day: " + currentTime.DayOfYear);
                return false;
            }
        }
        else
        {
            Debug.Log("NTP Server unavailable, daily rewards disabled.");
            return false;
        }
    }

    /// <summary>
    /// Sets the current day for the given daily reward key, thereby consuming
    /// it for the current day
    /// </summary>
    /// <param name="rewardKey">Reward key.</param>
    private void ConsumeDailyReward(string rewardKey)
    {
        string dayRewardKey = "dayOfLast" + rewardKey;
    
        // an NTP Server is required to track this
        if (currentTime != DateTime.MinValue)
        {
            // Uses the time saved by the last IsRewardAvailableToday call rather than a fresh
            // fetch.
            KeychainPrefs.SetInt(dayRewardKey, currentTime.DayOfYear);
        }
    }

    private void UnConsumeDailyReward(string rewardKey)
    {
        string dayRewardKey = "dayOfLast" + rewardKey;
        // -1 never equals a DayOfYear, which runs from 1 to 366, so the reward reads as available
        // again.
        KeychainPrefs.SetInt(dayRewardKey, -1);
    }

    DateTime currentTime;

    public void ResetForTesting()
    {
        shotsRemaining = 3;
        UnConsumeDailyReward(DAILY_BIRD_REWARD);
        ReInitialize();
        UnConsumeDailyReward(DAILY_CATNIP_REWARD);
    }

    public void ReInitialize()
    {
        Debug.LogWarning("DailyReward Reinitialize!");
        // Clearing the guard lets Initialize run again outside the TimeLoaded event.
        initialized = false;
        Initialize();
    }
}
