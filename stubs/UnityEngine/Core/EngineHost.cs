// Stand-in for the Unity engine (UnityEngine): EngineHost, the host's side of the engine (used by start/, tests and stand-ins)
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static bool QuitRequested { get; set; }
		public static string LastOpenedUrl { get; set; }
		public static int ErrorCount { get; set; }
		public static bool LogToConsole { get; set; } = true;
		public static NetworkReachability InternetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static event Action Resetting;
		static bool quitSent;

		public static void Reset()
		{
			Action hooks = Resetting;
			if (hooks != null) hooks();
			Engine.Reset();
			QuitRequested = false;
			quitSent = false;
			LastOpenedUrl = null;
			ErrorCount = 0;
			InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		}

		public static void RegisterScene(string name, Action build)
		{
			int i = Scenes.IndexOf(name);
			if (i >= 0) Scenes.builders[i] = new KeyValuePair<string, Action>(name, build);
			else Scenes.builders.Add(new KeyValuePair<string, Action>(name, build));
		}
		public static void RegisterResource(string path, Func<Object> make) { Resources.Register(path, make); }

		public static T BuildAsset<T>(Func<T> build)
		{
			Engine.assetDepth++;
			try { return build(); }
			finally { Engine.assetDepth--; }
		}

		public static void LoadScene(string name) { Scenes.Load(name, false); }
		public static void Frame() { Engine.Frame(); }
		public static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Frame(); }
		public static void RunSeconds(float seconds) { Frames((int)Math.Ceiling(seconds / Time.FrameLength - 1e-3)); }
		public static void Post(Action action, int frames = 1) { Engine.posted.Add(new KeyValuePair<int, Action>(Time.frames + frames, action)); }

		public static void SetKey(KeyCode key) { Input.pendingKeys.Add(key); }
		public static void SetAxis(string name, float value) { Input.axes[name] = value; }
		public static void Touch(Vector2 pos)
		{
			Input.pendingTouches.Enqueue(new[] { new Touch { position = pos, phase = TouchPhase.Began, tapCount = 1 } });
			Input.pendingTouches.Enqueue(new[] { new Touch { position = pos, phase = TouchPhase.Ended, tapCount = 1 } });
		}
		public static void Swipe(Vector2 from, Vector2 to, int frames)
		{
			Vector2 last = from;
			Input.pendingTouches.Enqueue(new[] { new Touch { position = from, phase = TouchPhase.Began } });
			for (int i = 1; i < frames; i++)
			{
				Vector2 p = Vector2.Lerp(from, to, (float)i / frames);
				Input.pendingTouches.Enqueue(new[] { new Touch { position = p, deltaPosition = p - last, phase = TouchPhase.Moved } });
				last = p;
			}
			Input.pendingTouches.Enqueue(new[] { new Touch { position = to, deltaPosition = to - last, phase = TouchPhase.Ended } });
		}
		public static Vector3 Acceleration { get { return Input.acceleration; } set { Input.acceleration = value; } }

		public static void Pause(bool paused)
		{
			Engine.SendToAll("OnApplicationPause", paused);
			if (paused) PlayerPrefs.Save();
		}

		public static void Quit()
		{
			QuitRequested = true;
			if (quitSent) return;
			quitSent = true;
			Engine.SendToAll("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		public static IEnumerable<GameObject> SceneObjects
		{
			get
			{
				foreach (GameObject go in Engine.objects.ToArray()) if (!go.destroyed) yield return go;
			}
		}

		public static GameObject FindAnyByName(string name, bool activeOnly)
		{
			foreach (GameObject go in Engine.objects)
				if (!go.destroyed && go.objName == name && (!activeOnly || go.activeInHierarchy)) return go;
			return null;
		}
	}
}
