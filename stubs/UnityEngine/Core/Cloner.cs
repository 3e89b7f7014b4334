// Stand-in for the Unity engine (UnityEngine): Instantiate (copies an object tree with its serialized fields)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		sealed class Ctx
		{
			internal readonly Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			internal readonly Dictionary<object, object> memo = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
		}

		internal static Object Instantiate(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if (ReferenceEquals(original, null) || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject;
			if (ReferenceEquals(srcGo, null) && original is Component) srcGo = ((Component)original).go;
			Ctx ctx = new Ctx();
			if (ReferenceEquals(srcGo, null))
			{
				Object copy = original.ShallowCopy();
				copy.NewId();
				copy.destroyQueued = false;
				copy.objName = original.objName + "(Clone)";
				ctx.map[original] = copy;
				CopyFields(original, copy, ctx);
				return copy;
			}
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			Engine.BeginDefer();
			try
			{
				GameObject root = CloneTree(srcGo, null, ctx, pairs);
				root.objName = srcGo.objName + "(Clone)";
				Transform st = srcGo.tr;
				if (st.parentT != null) { root.tr.lp = st.position; root.tr.lr = st.rotation; root.tr.ls = st.lossyScale; }
				if (place) { root.tr.lp = position; root.tr.lr = rotation; }
				foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, ctx);
			}
			finally { Engine.EndDefer(); }
			return ctx.map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Ctx ctx, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(src.objName);
			go.activeSelfField = src.activeSelfField;
			go.tag = src.tag;
			go.layer = src.layer;
			Transform t = go.tr, st = src.tr;
			t.lp = st.lp; t.lr = st.lr; t.ls = st.ls;
			if (parent != null) { t.parentT = parent; parent.children.Add(t); }
			ctx.map[src] = go;
			ctx.map[st] = t;
			foreach (Component c in src.components.ToArray())
			{
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				Behaviour b = c as Behaviour;
				if (b != null) ((Behaviour)n).enabledField = b.enabledField;
				Engine.Attach(go, n);
				ctx.map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			foreach (Transform child in st.children.ToArray())
				if (!child.go.destroyed) CloneTree(child.go, t, ctx, pairs);
			return go;
		}

		static bool IsEngineType(Type t) { return t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal); }

		// Fields copied by Instantiate: for the engine's own types all instance fields; otherwise Unity's
		// serialization rules (public or [SerializeField], not [NonSerialized], readonly or const, of a serializable type).
		static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] found;
			if (fieldCache.TryGetValue(type, out found)) return found;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
				&& t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				bool engine = IsEngineType(t);
				foreach (FieldInfo f in t.GetFields(Declared))
				{
					if (f.IsLiteral) continue;
					if (engine) { list.Add(f); continue; }
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!f.IsPublic && !HasSerializeField(f)) continue;
					if (Serializable(f.FieldType)) list.Add(f);
				}
			}
			found = list.ToArray();
			fieldCache[type] = found;
			return found;
		}

		static bool HasSerializeField(FieldInfo f)
		{
			foreach (object a in f.GetCustomAttributes(true)) if (a.GetType().Name == "SerializeField") return true;
			return false;
		}

		static bool Serializable(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && Element(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Element(t.GetGenericArguments()[0]);
			return Element(t);
		}
		static bool Element(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray || t.IsInterface || t.IsAbstract || t.IsPointer || typeof(Delegate).IsAssignableFrom(t)) return false;
			if (IsEngineType(t)) return true;
			if (t.IsGenericType || (t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal))) return false;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		static void CopyFields(object src, object dst, Ctx ctx)
		{
			foreach (FieldInfo f in Fields(src.GetType()))
				f.SetValue(dst, CopyValue(f.GetValue(src), ctx, 0));
		}

		static object CopyValue(object v, Ctx ctx, int depth)
		{
			// A null field stays null in the clone. Unity's serializer has no null for plain
			// serializable classes, so it gives the clone a new default instance there.
			if (v == null) return null;
			Object o = v as Object;
			if (!ReferenceEquals(o, null)) { Object mapped; return ctx.map.TryGetValue(o, out mapped) ? mapped : o; }
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || v is decimal || v is Delegate || v is Type || v is MemberInfo) return v;
			if (t.IsValueType)
			{
				if (IsEngineType(t) || depth > 10) return v;
				CopyFields(v, v, ctx);   // v is a fresh box: its fields are replaced by copies
				return v;
			}
			object done;
			// This memo keeps shared references shared in the copy. Unity's serializer copies
			// plain serializable classes inline, so two fields that point at one such object end
			// up with two separate copies there.
			if (ctx.memo.TryGetValue(v, out done)) return done;
			// Past depth 10 the clone shares the original's object rather than getting a copy.
			// Unity never shares a plain serializable object between an original and its clone.
			if (depth > 10) return v;
			Array a = v as Array;
			if (a != null)
			{
				if (a.Rank != 1) { Array c = (Array)a.Clone(); ctx.memo[v] = c; return c; }
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				ctx.memo[v] = n;
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), ctx, depth + 1), i);
				return n;
			}
			IList list = v as IList;
			if (list != null && t.IsGenericType)
			{
				IList n = (IList)Activator.CreateInstance(t);
				ctx.memo[v] = n;
				foreach (object item in list) n.Add(CopyValue(item, ctx, depth + 1));
				return n;
			}
			IDictionary dict = v as IDictionary;
			if (dict != null)
			{
				IDictionary n = (IDictionary)Activator.CreateInstance(t);
				ctx.memo[v] = n;
				foreach (DictionaryEntry e in dict) n[CopyValue(e.Key, ctx, depth + 1)] = CopyValue(e.Value, ctx, depth + 1);
				return n;
			}
			object copy;
			try { copy = Activator.CreateInstance(t, true); }
			catch (Exception) { copy = RuntimeHelpers.GetUninitializedObject(t); }
			ctx.memo[v] = copy;
			foreach (FieldInfo f in Fields(t)) f.SetValue(copy, CopyValue(f.GetValue(v), ctx, depth + 1));
			return copy;
		}
	}
}
