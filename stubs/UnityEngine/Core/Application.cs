// Stand-in for the Unity engine (UnityEngine): Application (scenes, platform, data path, quit) and scene loading
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, Android = 11
	}

	public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

	public static class Application
	{
		/// <summary>
		/// Always reports Android in this stub; Unity reports the platform the game is actually
		/// running on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static NetworkReachability internetReachability { get { return EngineHost.InternetReachability; } }
		public static int targetFrameRate { get; set; }
		public static string persistentDataPath
		{
			get
			{
				// Reads the folder from the GAME_DATA_DIR environment variable, or uses ./data
				// under the working directory, and creates it. Unity returns a per-application
				// folder chosen by the platform.
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				dir = Path.GetFullPath(string.IsNullOrEmpty(dir) ? "./data" : dir);
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public static string loadedLevelName { get { return Scenes.loadedName; } }

		public static void LoadLevel(string name) { Scenes.Request(name, false, null); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Scenes.Async(name, true); }

		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
			EngineHost.LastOpenedUrl = url;
		}

		public static void Quit() { EngineHost.Quit(); }

		internal static void Reset() { targetFrameRate = -1; }
	}

	internal static class Scenes
	{
		internal static readonly List<KeyValuePair<string, Action>> builders = new List<KeyValuePair<string, Action>>();
		internal static string loadedName = "";
		internal static int loadedIndex = -1, loadsDone;

		sealed class Pending
		{
			internal string name;
			internal bool additive;
			internal AsyncOperation op;
			internal int frame;
		}
		static readonly List<Pending> pending = new List<Pending>();

		internal static int IndexOf(string name)
		{
			for (int i = 0; i < builders.Count; i++) if (builders[i].Key == name) return i;
			return -1;
		}

		internal static void Request(string name, bool additive, AsyncOperation op)
		{
			pending.Add(new Pending { name = name, additive = additive, op = op, frame = Time.frames });
		}
		internal static AsyncOperation Async(string name, bool additive)
		{
			AsyncOperation op = new AsyncOperation(false);
			Request(name, additive, op);
			return op;
		}

		// End of frame: plain loads at once, asynchronous ones from the frame after they were asked for.
		internal static void ProcessPending()
		{
			foreach (Pending p in pending.ToArray())
			{
				if (p.op != null && p.frame >= Time.frames) continue;
				pending.Remove(p);
				Load(p.name, p.additive);
				if (p.op != null) p.op.done = true;
			}
		}

		internal static void Load(string name, bool additive)
		{
			int index = IndexOf(name);
			if (index < 0)
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			bool notify = !additive && loadsDone > 0;
			if (!additive)
			{
				foreach (GameObject go in Engine.objects.ToArray())
					if (!go.destroyed && go.tr.parentT == null && !Engine.Survives(go)) Engine.DestroyNow(go);
				Engine.Compact();
				loadedName = name;
				loadedIndex = index;
				Time.levelLoad = Time.t;
			}
			loadsDone++;
			Engine.BeginDefer();
			try { builders[index].Value(); }
			catch (Exception e) { Debug.LogException(e); }
			finally { Engine.EndDefer(); }
			if (notify) Engine.SendToAll("OnLevelWasLoaded", index);
		}

		internal static void Reset()
		{
			builders.Clear();
			pending.Clear();
			loadedName = "";
			loadedIndex = -1;
			loadsDone = 0;
		}
	}
}
