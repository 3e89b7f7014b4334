/*
 * NGUI button that opens leaderboards when clicked. It hides itself whenever the manager's
 * provider cannot show them, checking every frame and when its panel becomes active.
 */
using UnityEngine;

public class LeaderboardsButton : MonoBehaviour
{
    void Start ()
    {
        // The observer added here is removed in OnDestroy with the same object and callback.
        PanelActiveUtil.AddObserver(gameObject, OnPanelActiveChanged);
    }
    
    void OnDestroy ()
    {
        PanelActiveUtil.RemoveObserver(gameObject, OnPanelActiveChanged);
    }
    
    void OnClick ()
    {
        GamingServicesManager.instance.ShowLeaderboards ();    
    }
    
    void OnPanelActiveChanged (bool isActive)
    {
        if(isActive)
        {
            HideIfNeeded();
        }
    }
    
    void HideIfNeeded ()
    {
        if(!GamingServicesManager.instance.CanShowLeaderboards)
        {
            // Deactivates only once; after that Update no longer runs, and nothing here turns the
            // object back on.
            if(gameObject.active) //prevent useless (and sometimes buggy) recalculation every frame
                NGUITools.SetActive(gameObject, false);
        }
    }
    
    void Update ()
    {
        HideIfNeeded();
    }
}
