using UnityEngine;

/**
 * @class GameCenterGamingServices
 * 
 * @desc Handles all the stuff for GameCenter on iOS platforms, like
 * authenticating the user to GameCenter, and submitting leaderboards.
 */
public class GameCenterGamingServices : GamingServicesProvider
{
    /// <summary>
    /// Every score report goes to this single leaderboard; the string must match the ID registered
    /// for the app.
    /// </summary>
    private const string LeaderboardID = "com.brinerex.KittenAssassin.score";
        
    public override bool IsAuthenticated
    {
        get { return UnityEngine.Social.localUser.authenticated; }
    }
    
    public override void Authenticate ()
    {
        // The callback only logs, so success or failure shows up solely through IsAuthenticated
        // reading localUser afterwards.
        UnityEngine.Social.localUser.Authenticate ((bool success) => 
        {
            if (success)
            {
                Debug.Log("Logged into GameCenter");
            }
            else
            {
                Debug.Log("Failed to log into GameCenter");
            }
        });
    }
     
    public override bool CanShowLeaderboards
    {
        get { return true; }
    }

    public override void ShowLeaderboards ()
    {
        if (UnityEngine.Social.localUser.authenticated)
        {
            UnityEngine.Social.ShowLeaderboardUI();
        }
        else
        {
            // When not signed in, the dialog is the only path; "Later" runs an empty delegate, so
            // dismissing changes no state.
            Dialog.Instance.ShowYesNo("Login to GameCenter?", 
                "Would you like to open the GameCenter app to login to GameCenter?", 
                "Open", "Later", 
                delegate () {
                        Application.OpenURL("gamecenter://");
                }, 
                delegate () {}, true, true);
        }
    }

    public override void ReportLeaderboardScore (int score)
    {
        Debug.Log("Reporting score: " + score);
        // The report is asynchronous, and its outcome is only logged with no retry;
        // GamingServicesManager already skips this call when IsAuthenticated is false.
        UnityEngine.Social.ReportScore (score, LeaderboardID, (bool success) => 
        {
            if (success)
            {
                Debug.Log("Successfully reported score: " + score);
            }
            else
            {
                Debug.Log("Failed to report score: " + score);
            }
        });

    }
}
