// Stand-in for the Unity engine (UnityEngine): the player loop (object registry, lifecycle, frames, scenes, destruction)
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		// Host-posted actions with the frame they are due in.
		internal static readonly List<KeyValuePair<int, Action>> posted = new List<KeyValuePair<int, Action>>();
		internal static int assetDepth, deferDepth;
		static List<Component> deferredList = new List<Component>();
		static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<KeyValuePair<Object, double>> timedDestroy = new List<KeyValuePair<Object, double>>();

		// ---- registry and lifecycle ----
		internal static void Register(GameObject go)
		{
			go.isAsset = assetDepth > 0;
			if (!go.isAsset) objects.Add(go);
		}

		internal static void Attach(GameObject go, Component c)
		{
			c.go = go;
			c.isAsset = go.isAsset;
			go.components.Add(c);
			if (c.isAsset) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) behaviours.Add(mb);
			if (deferDepth > 0) { c.deferred = true; deferredList.Add(c); return; }
			Refresh(c);
		}

		// Brings a component's Awake/OnEnable/OnDisable state in line with its object's activity and enabled flag.
		internal static void Refresh(Component c)
		{
			if (c.isAsset || c.destroyed || ReferenceEquals(c.go, null)) return;
			if (!c.awoken)
			{
				if (c.dying || !c.go.activeInHierarchy) return;
				if (deferDepth > 0) { if (!c.deferred) { c.deferred = true; deferredList.Add(c); } return; }
				c.awoken = true;
				MonoBehaviour m0 = c as MonoBehaviour;
				if (m0 != null) Messages.Call(m0, "Awake", null);
				if (c.destroyed) return;
			}
			Behaviour b = c as Behaviour;
			bool should = !c.dying && c.go.activeInHierarchy && (b == null || b.enabledField);
			if (should == c.live) return;
			c.live = should;
			MonoBehaviour m = c as MonoBehaviour;
			if (m == null) return;
			if (should)
			{
				Messages.Call(m, "OnEnable", null);
				if (!m.started && m.live) pendingStart.Add(m);
			}
			else Messages.Call(m, "OnDisable", null);
		}

		internal static void BeginDefer() { deferDepth++; }
		internal static void EndDefer()
		{
			if (--deferDepth > 0) return;
			List<Component> list = deferredList;
			deferredList = new List<Component>();
			foreach (Component c in list) { c.deferred = false; Refresh(c); }
		}

		// Runs a change of activeSelf/parent and sends OnEnable/OnDisable (and first Awake) where activeInHierarchy changed.
		internal static void ChangeActivation(GameObject root, Action change)
		{
			if (root.isAsset || root.destroyed) { change(); return; }
			List<GameObject> nodes = Subtree(root);
			bool[] before = new bool[nodes.Count];
			for (int i = 0; i < nodes.Count; i++) before[i] = nodes[i].activeInHierarchy;
			change();
			for (int i = 0; i < nodes.Count; i++)
			{
				GameObject g = nodes[i];
				bool now = g.activeInHierarchy;
				if (now == before[i] || g.destroyed) continue;
				foreach (Component c in g.components.ToArray())
				{
					Refresh(c);
					MonoBehaviour mb = c as MonoBehaviour;
					if (!now && mb != null) Coroutines.StopAll(mb);
				}
			}
		}

		internal static List<GameObject> Subtree(GameObject root)
		{
			List<GameObject> list = new List<GameObject>();
			AddSubtree(root.tr, list);
			return list;
		}
		static void AddSubtree(Transform t, List<GameObject> list)
		{
			list.Add(t.go);
			foreach (Transform c in t.children.ToArray()) AddSubtree(c, list);
		}

		internal static IEnumerable<Component> InChildren(GameObject go, Type type, bool includeInactive)
		{
			if (!includeInactive && !go.activeInHierarchy) yield break;
			foreach (Component c in go.components.ToArray())
				if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
			foreach (Transform t in go.tr.children.ToArray())
				if (includeInactive || t.go.activeSelfField)
					foreach (Component c in InChildren(t.go, type, includeInactive)) yield return c;
		}

		internal static T[] Cast<T>(Component[] items)
		{
			T[] result = new T[items.Length];
			for (int i = 0; i < items.Length; i++) result[i] = (T)(object)items[i];
			return result;
		}

		internal static IEnumerable<Type> RequiredComponents(Type type)
		{
			foreach (object a in type.GetCustomAttributes(true))
			{
				if (a.GetType().Name != "RequireComponent") continue;
				foreach (FieldInfo f in a.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (f.FieldType == typeof(Type) && f.GetValue(a) is Type t && typeof(Component).IsAssignableFrom(t)) yield return t;
			}
		}

		internal static void MakeAsset(GameObject root)
		{
			foreach (GameObject g in Subtree(root))
			{
				g.isAsset = true;
				foreach (Component c in g.components) c.isAsset = true;
			}
			objects.RemoveAll(g => g.isAsset);
			behaviours.RemoveAll(b => b.isAsset);
		}

		// ---- destruction ----
		internal static void QueueDestroy(Object o, float t)
		{
			if (ReferenceEquals(o, null) || o.destroyed) return;
			if (o is Transform) { Debug.LogError("Can't destroy Transform component of '" + o.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead."); return; }
			if ((o is GameObject && ((GameObject)o).isAsset) || (o is Component && ((Component)o).isAsset))
			{
				Debug.LogError("Destroying assets is not permitted to avoid data loss.");
				return;
			}
			if (t > 0f) { timedDestroy.Add(new KeyValuePair<Object, double>(o, Time.t + t)); return; }
			if (o.destroyQueued) return;
			o.destroyQueued = true;
			destroyQueue.Add(o);
		}

		internal static void DestroyNow(Object o)
		{
			if (ReferenceEquals(o, null) || o.destroyed) return;
			GameObject go = o as GameObject;
			Component comp = o as Component;
			if (go != null) DestroyTree(go);
			else if (comp is Transform) { }
			else if (comp != null)
			{
				Finish(new List<Component> { comp });
				comp.go.components.Remove(comp);
			}
			else o.destroyed = true;
		}

		static void DestroyTree(GameObject root)
		{
			List<GameObject> nodes = Subtree(root);
			List<Component> comps = new List<Component>();
			foreach (GameObject g in nodes) comps.AddRange(g.components);
			Finish(comps);
			foreach (GameObject g in nodes) g.destroyed = true;
			if (root.tr.parentT != null) root.tr.parentT.children.Remove(root.tr);
		}

		static void Finish(List<Component> comps)
		{
			foreach (Component c in comps)
			{
				if (c.destroyed) continue;
				c.dying = true;
				Refresh(c);
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null) { Coroutines.StopAll(mb); Invokes.Cancel(mb, null); }
			}
			foreach (Component c in comps)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.awoken && !mb.destroyed && !mb.isAsset) Messages.Call(mb, "OnDestroy", null);
			}
			foreach (Component c in comps) c.destroyed = true;
		}

		internal static void Compact()
		{
			objects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
		}

		static void ProcessDestroys()
		{
			for (int i = 0; i < timedDestroy.Count; i++)
				if (Time.t + 1e-6 >= timedDestroy[i].Value)
				{
					Object o = timedDestroy[i].Key;
					timedDestroy.RemoveAt(i--);
					if (!o.destroyQueued && !o.destroyed) { o.destroyQueued = true; destroyQueue.Add(o); }
				}
			for (int guard = 0; destroyQueue.Count > 0 && guard < 100; guard++)
			{
				Object[] batch = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in batch) DestroyNow(o);
			}
			Compact();
		}

		// ---- frame ----
		internal static void Frame()
		{
			Time.BeginFrame();
			List<Action> actions = new List<Action>();
			foreach (KeyValuePair<int, Action> p in posted) if (p.Key <= Time.frames) actions.Add(p.Value);
			posted.RemoveAll(p => p.Key <= Time.frames);
			foreach (Action a in actions) { try { a(); } catch (Exception e) { Debug.LogException(e); } }
			Input.BeginFrame();
			RunStarts();
			Time.fixedAccum += Time.dt;
			// Catch-up stops after ten fixed steps per frame, and the accumulator keeps any
			// remainder for later frames; Unity instead bounds catch-up through
			// Time.maximumDeltaTime.
			for (int n = 0; Time.fixedAccum + 1e-6 >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f && n < 10; n++)
			{
				Time.fixedAccum -= Time.fixedDeltaTime;
				Time.fixedT += Time.fixedDeltaTime;
				Time.inFixed = true;
				try
				{
					CallAll("FixedUpdate");
					try { Physics.Step(Time.fixedDeltaTime); } catch (Exception e) { Debug.LogException(e); }
					Coroutines.Resume(Coroutines.FixedWait);
				}
				finally { Time.inFixed = false; }
			}
			RunStarts();
			CallAll("Update");
			Coroutines.ResumeFrame();
			Invokes.Run();
			CallAll("LateUpdate");
			Coroutines.Resume(Coroutines.EndOfFrame);
			ProcessDestroys();
			Scenes.ProcessPending();
		}

		static void RunStarts()
		{
			for (int guard = 0; pendingStart.Count > 0 && guard < 20; guard++)
			{
				MonoBehaviour[] list = pendingStart.ToArray();
				pendingStart.Clear();
				foreach (MonoBehaviour mb in list)
				{
					if (mb.started || !mb.live || mb.destroyed) continue;
					mb.started = true;
					Messages.Call(mb, "Start", null);
				}
			}
		}

		static void CallAll(string message)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.live && mb.started && !mb.destroyed) Messages.Call(mb, message, null);
		}

		// Sends a message to every MonoBehaviour on an active object (OnApplicationPause, OnLevelWasLoaded, ...).
		internal static void SendToAll(string message, object arg)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.awoken && !mb.destroyed && mb.go.activeInHierarchy)
					Messages.Call(mb, message, arg == null ? null : new[] { arg });
		}

		internal static bool Survives(GameObject root)
		{
			// A dontDestroy flag on any object in the tree keeps the whole tree, whereas Unity's
			// DontDestroyOnLoad takes effect only for root objects.
			foreach (GameObject g in Subtree(root)) if (g.dontDestroy) return true;
			return false;
		}

		internal static void Reset()
		{
			for (int pass = 0; pass < 3 && objects.Count > 0; pass++)
			{
				foreach (GameObject go in objects.ToArray())
					if (!go.destroyed && go.tr.parentT == null) DestroyNow(go);
				Compact();
			}
			objects.Clear();
			behaviours.Clear();
			posted.Clear();
			pendingStart.Clear();
			destroyQueue.Clear();
			timedDestroy.Clear();
			deferredList.Clear();
			deferDepth = 0;
			assetDepth = 0;
			Coroutines.Clear();
			Invokes.Clear();
			Scenes.Reset();
			Time.Reset();
			Input.Reset();
			Resources.Reset();
			Application.Reset();
			PlayerPrefs.Reload();
		}
	}
}
