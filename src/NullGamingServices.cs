/*
 * Provider that never authenticates, never shows leaderboards and ignores scores, so the manager
 * drops every report and LeaderboardsButton hides itself.
 */
using UnityEngine;

/**
 * @class NullGamingServices
 * 
 * Gaming services for unrecognized platform
 */
public class NullGamingServices : GamingServicesProvider 
{
    public override bool IsAuthenticated
    {
        get{ return false; }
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
