/*
 * Simulated gaming-services provider that calls no platform service. Authenticate only sets a
 * flag, and leaderboards always count as available. Showing them opens an informational OK dialog
 * instead of a real board. Score reports are only logged, and only when debug is on.
 */
using UnityEngine;

/**
 * @class EditorGamingServices
 * 
 * @desc Fake gaming services for unrecognized platform
 * 
 */
public class EditorGamingServices : GamingServicesProvider 
{
    private bool authenticated = false;
    
    /// <summary>
    /// Inspector toggle that gates the log lines in Authenticate and ReportLeaderboardScore.
    /// </summary>
    public bool debug;
    
    public override bool IsAuthenticated
    {
        get{ return authenticated; }
    }

    public override void Authenticate ()
    {
        // Once set, nothing here clears the flag, so IsAuthenticated stays true for this
        // component's lifetime.
        authenticated = true;
        if (debug) Debug.Log("Authenticed!");
    }

    public override bool CanShowLeaderboards
    {
        get 
        { 
            return true;
        }
    }

    public override void ShowLeaderboards ()
    {
        Dialog.Instance.ShowOk("Leaderboard", "If this was running on the device, you would see leaderboards right now!", "OK", () => {}, true);
    }

    public override void ReportLeaderboardScore (int score)
    {
        if (debug) Debug.Log("Reporting score: " + score);
    }
}
