// Stand-in for the Prime31 Amazon GameCircle plugin (GameCircle, GameCircleManager events): init makes the service
// ready (serviceReadyEvent on the next frame); submitted scores and overlay requests are recorded.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GameCircle
{
	/// <summary>Scores submitted, in order: leaderboard id and score.</summary>
	public static readonly List<KeyValuePair<string, int>> submittedScores = new List<KeyValuePair<string, int>>();
	public static int leaderboardsOverlayShown;

	public static void init(bool achievements, bool leaderboards, bool whispersync, bool popups)
	{
		EngineHost.Post(GameCircleManager.OnServiceReady);
	}

	public static void submitScore(string leaderboardId, int score)
	{
		submittedScores.Add(new KeyValuePair<string, int>(leaderboardId, score));
	}

	public static void showLeaderboardsOverlay() { leaderboardsOverlayShown++; }
}

public static class GameCircleManager
{
	public static event Action serviceReadyEvent;
	public static event Action<string> serviceNotReadyEvent;

	internal static void OnServiceReady() { serviceReadyEvent?.Invoke(); }
}
