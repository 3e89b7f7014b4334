using UnityEngine;

/**
 * @class GoogleGamingServices
 * 
 * @desc Handles all the stuff for GooglePlay on Android. Currently 
 * doesn't handle anything.
 */
public class GoogleGamingServices : GamingServicesProvider
{
    /// <summary>
    /// Never authenticated, so every score report is dropped and the leaderboards button hides
    /// itself.
    /// </summary>
    public override bool IsAuthenticated
    {
        get { return false; }
    }

    public override void Authenticate ()
    {
    }

    public override bool CanShowLeaderboards
    {
        get { return false; }
    }

    public override void ShowLeaderboards ()
    {
    }

    public override void ReportLeaderboardScore (int score)
    {
    }
}
