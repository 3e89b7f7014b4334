using UnityEngine;

/// <summary>
/// Abstract class describing the interface for a class to handle
/// storing and retrieving data to/from a platforms built-in gaming
/// services. IE: GameCenterGamingServices handles authenticating
/// to GameCenter and reporting leaderboard scores to GameCenter.
/// </summary>
public abstract class GamingServicesProvider : MonoBehaviour
{
	/// <summary>
	/// The manager sends score reports only while this is true.
	/// </summary>
	public abstract bool IsAuthenticated { get; }
	public abstract void Authenticate ();
	
	/// <summary>
	/// When false, the manager skips ShowLeaderboards and LeaderboardsButton hides itself.
	/// </summary>
	public abstract bool CanShowLeaderboards { get; }
	public abstract void ShowLeaderboards ();
	public abstract void ReportLeaderboardScore (int score);
}
