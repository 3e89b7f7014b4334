// Stand-in for the Unity engine (UnityEngine): Resources (what the host registered; blank art placeholders otherwise)
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly List<string> order = new List<string>();
		static readonly Dictionary<string, Func<Object>> makers = new Dictionary<string, Func<Object>>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Object> made = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		static string Norm(string path) { return (path ?? "").Replace('\\', '/').Trim().Trim('/'); }

		internal static void Register(string path, Func<Object> make)
		{
			path = Norm(path);
			if (!makers.ContainsKey(path)) order.Add(path);
			makers[path] = make;
			made.Remove(path);
		}

		static Object Get(string path)
		{
			Object o;
			if (made.TryGetValue(path, out o) && o) return o;
			Func<Object> make;
			if (!makers.TryGetValue(path, out make)) return null;
			o = EngineHost.BuildAsset(make);
			made[path] = o;
			return o;
		}

		static Object As(Object o, Type type)
		{
			if (o == null) return null;
			if (type == null || type.IsInstanceOfType(o)) return o;
			GameObject go = o as GameObject;
			if (go != null && (typeof(Component).IsAssignableFrom(type) || type.IsInterface)) return go.GetComponent(type);
			return null;
		}

		public static Object Load(string path) { return Load(path, null); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			path = Norm(path);
			Object o = Get(path);
			if (o != null) return As(o, systemTypeInstance);
			// When no path is registered, an art type gets a blank instance named after the last
			// path segment; Unity's Resources.Load returns null when no asset exists at the path.
			Object blank = Placeholder(path, systemTypeInstance);
			if (blank == null) Debug.LogWarning("Resources.Load: nothing at '" + path + "'" + (systemTypeInstance == null ? "" : " of type " + systemTypeInstance.Name));
			return blank;
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			path = Norm(path);
			List<Object> list = new List<Object>();
			foreach (string p in order.ToArray())
			{
				if (path.Length > 0 && !p.Equals(path, StringComparison.OrdinalIgnoreCase) && !p.StartsWith(path + "/", StringComparison.OrdinalIgnoreCase)) continue;
				Object o = As(Get(p), systemTypeInstance);
				if (o != null) list.Add(o);
			}
			Array result = Array.CreateInstance(typeof(Object).IsAssignableFrom(systemTypeInstance) ? systemTypeInstance : typeof(Object), list.Count);
			for (int i = 0; i < list.Count; i++) result.SetValue(list[i], i);
			return (Object[])result;
		}

		/// <summary>
		/// This body is empty, so the asset stays in this stub's cache, while Unity unloads it from
		/// memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(true); }

		// A blank instance for art types (textures, materials, clips, meshes, ...) that nobody registered.
		static Object Placeholder(string path, Type type)
		{
			if (type == null || !typeof(Object).IsAssignableFrom(type) || typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type)
				|| type == typeof(Object) || type.Namespace != "UnityEngine") return null;
			string key = path + "|" + type.FullName;
			Object o;
			if (made.TryGetValue(key, out o) && o) return o;
			Type concrete = type;
			if (type.IsAbstract)
			{
				concrete = null;
				foreach (Type t in type.Assembly.GetTypes())
					if (!t.IsAbstract && type.IsAssignableFrom(t) && t.Namespace == "UnityEngine" && (concrete == null || t.Name.Length < concrete.Name.Length)) concrete = t;
				if (concrete == null) return null;
			}
			o = Create(concrete);
			if (o == null) return null;
			int slash = path.LastIndexOf('/');
			o.objName = slash < 0 ? path : path.Substring(slash + 1);
			made[key] = o;
			return o;
		}

		static Object Create(Type t)
		{
			try { return (Object)Activator.CreateInstance(t, true); }
			catch (Exception) { }
			try { return (Object)Activator.CreateInstance(t, 2, 2); }
			catch (Exception) { return null; }
		}

		internal static void Reset()
		{
			order.Clear();
			makers.Clear();
			made.Clear();
		}
	}
}
