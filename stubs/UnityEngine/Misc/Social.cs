// Stand-in for the Unity engine (UnityEngine): Social and UnityEngine.SocialPlatforms (a local user that signs in; scores kept in memory)
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	internal class LocalUser : ILocalUser
	{
		public bool authenticated { get; internal set; }
		public void Authenticate(Action<bool> callback)
		{
			authenticated = true;
			if (callback != null) EngineHost.Post(() => callback(true));
		}
	}
}

namespace UnityEngine
{
	// answers a frame later, as the platform would
	public static class Social
	{
		static readonly LocalUser user = new LocalUser();
		internal static readonly List<KeyValuePair<string, long>> reportedScores = new List<KeyValuePair<string, long>>();

		static Social() { EngineHost.Resetting += () => { user.authenticated = false; reportedScores.Clear(); }; }
		public static ILocalUser localUser { get { return user; } }
		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			reportedScores.Add(new KeyValuePair<string, long>(board, score));
			if (callback != null) EngineHost.Post(() => callback(true));
		}
		public static void ShowLeaderboardUI() { Debug.Log("Social.ShowLeaderboardUI: no leaderboard UI on this stand-in"); }
	}
}
