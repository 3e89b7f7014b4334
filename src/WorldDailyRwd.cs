/*
 * Shows dailyRewardVisual only when DailyRewardManager exists and its daily reward level belongs
 * to this component's world; it starts hidden and Refresh re-evaluates on demand.
 */
using UnityEngine;

public class WorldDailyRwd : MonoBehaviour {
 
    public int world;
    public GameObject dailyRewardVisual;
 
	void  Awake () {
        dailyRewardVisual.SetActive(false);
	}

    public void Refresh()
    {
        if (DailyRewardManager.instance != null && DailyRewardManager.instance.GetDailyRewardLevel() != null && DailyRewardManager.instance.GetDailyRewardLevel().world == world)
        {
            dailyRewardVisual.SetActive(true);
        }
        else
        {
            dailyRewardVisual.SetActive(false);
        }
       
    }

    public void Hide()
    {
        dailyRewardVisual.SetActive(false);
    }
}
