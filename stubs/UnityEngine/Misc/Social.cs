// Stand-in for the Unity engine (UnityEngine): Social and UnityEngine.SocialPlatforms (a local user that signs in; scores kept in memory)
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
		bool isFriend { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }
		bool underage { get; }
		IUserProfile[] friends { get; }
		void Authenticate(Action<bool> callback);
		void LoadFriends(Action<bool> callback);
	}

	internal class LocalUser : ILocalUser
	{
		public string userName { get { return "Local Player"; } }
		public string id { get { return "local-player"; } }
		public bool isFriend { get { return false; } }
		public bool authenticated { get; internal set; }
		public bool underage { get { return false; } }
		public IUserProfile[] friends { get { return new IUserProfile[0]; } }
		public void Authenticate(Action<bool> callback)
		{
			authenticated = true;
			if (callback != null) EngineHost.Post(() => callback(true));
		}
		public void LoadFriends(Action<bool> callback) { if (callback != null) EngineHost.Post(() => callback(true)); }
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
		public static void ShowAchievementsUI() { Debug.Log("Social.ShowAchievementsUI: no achievements UI on this stand-in"); }
	}
}
