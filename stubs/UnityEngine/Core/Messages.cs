// Stand-in for the Unity engine (UnityEngine): message dispatch by method name (Awake, Update, SendMessage, ...)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		internal sealed class Msg
		{
			internal MethodInfo method;
			internal Type[] ps;
		}

		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, Dictionary<string, Msg[]>> cache = new Dictionary<Type, Dictionary<string, Msg[]>>();
		static readonly Msg[] none = new Msg[0];

		// Instance methods of that name declared on the type or its bases below MonoBehaviour, most derived first.
		internal static Msg[] Methods(Type type, string name)
		{
			Dictionary<string, Msg[]> byName;
			if (!cache.TryGetValue(type, out byName)) cache[type] = byName = new Dictionary<string, Msg[]>();
			Msg[] found;
			if (byName.TryGetValue(name, out found)) return found;
			List<Msg> list = new List<Msg>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(Declared))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					ParameterInfo[] pi = m.GetParameters();
					Type[] ps = new Type[pi.Length];
					for (int i = 0; i < pi.Length; i++) ps[i] = pi[i].ParameterType;
					if (!list.Exists(x => Same(x.ps, ps))) list.Add(new Msg { method = m, ps = ps });
				}
			found = list.Count == 0 ? none : list.ToArray();
			byName[name] = found;
			return found;
		}
		static bool Same(Type[] a, Type[] b)
		{
			if (a.Length != b.Length) return false;
			for (int i = 0; i < a.Length; i++) if (a[i] != b[i]) return false;
			return true;
		}

		// Engine messages: exact parameter count, or a parameterless method when arguments are given.
		internal static void Call(MonoBehaviour mb, string name, object[] args)
		{
			Msg[] ms = Methods(mb.GetType(), name);
			if (ms.Length == 0) return;
			int n = args == null ? 0 : args.Length;
			Msg pick = null;
			foreach (Msg m in ms) if (m.ps.Length == n) { pick = m; break; }
			if (pick == null && n > 0) foreach (Msg m in ms) if (m.ps.Length == 0) { pick = m; args = null; break; }
			if (pick != null) Invoke(mb, pick.method, args);
		}

		internal static object Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			object result;
			try { result = m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null); }
			catch (Exception e) { Debug.LogException(e); return null; }
			IEnumerator routine = result as IEnumerator;
			if (routine != null) Coroutines.Start(mb, routine, null);
			return result;
		}

		static Msg Pick(Msg[] ms, object value)
		{
			Msg zero = null, one = null;
			foreach (Msg m in ms)
			{
				if (m.ps.Length == 0) { if (zero == null) zero = m; }
				else if (m.ps.Length == 1 && one == null)
				{
					Type p = m.ps[0];
					if (value == null ? (!p.IsValueType || Nullable.GetUnderlyingType(p) != null) : p.IsInstanceOfType(value)) one = m;
				}
			}
			return value != null ? (one ?? zero) : (zero ?? one);
		}

		static bool Deliver(GameObject go, string name, object value)
		{
			bool any = false;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed) continue;
				Msg m = Pick(Methods(mb.GetType(), name), value);
				if (m == null) continue;
				any = true;
				Invoke(mb, m.method, m.ps.Length == 0 ? null : new[] { value });
			}
			return any;
		}

		static void NoReceiver(bool any, string name, SendMessageOptions options)
		{
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		internal static void Send(GameObject go, string name, object value, SendMessageOptions options)
		{
			if (ReferenceEquals(go, null) || go.destroyed) return;
			NoReceiver(go.activeInHierarchy && Deliver(go, name, value), name, options);
		}

		internal static void Broadcast(GameObject go, string name, object value, SendMessageOptions options)
		{
			if (ReferenceEquals(go, null) || go.destroyed) return;
			bool any = false;
			if (go.activeInHierarchy)
				foreach (GameObject g in Engine.Subtree(go))
					if (!g.destroyed && g.activeInHierarchy && Deliver(g, name, value)) any = true;
			NoReceiver(any, name, options);
		}

		internal static void Upwards(GameObject go, string name, object value, SendMessageOptions options)
		{
			if (ReferenceEquals(go, null) || go.destroyed) return;
			bool any = false;
			for (Transform t = go.tr; !ReferenceEquals(t, null); t = t.parentT)
				if (t.go.activeInHierarchy && Deliver(t.go, name, value)) any = true;
			NoReceiver(any, name, options);
		}
	}
}
