// Stand-in for the Unity engine (UnityEngine): coroutines, yield instructions and Invoke timers
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		internal bool done;
		public bool isDone { get { return done; } }
		internal AsyncOperation(bool done) { this.done = done; }
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string name;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal int kind, yieldFrame, yieldStamp;
		internal double until;
		internal bool done, starting;
		internal List<Coroutine> waiters;
		internal Coroutine() { }
	}

	internal static class Coroutines
	{
		internal const int NextFrame = 0, Seconds = 1, EndOfFrame = 2, FixedWait = 3, Routine = 4, Async = 5, Custom = 6;
		static readonly List<Coroutine> running = new List<Coroutine>();
		static int stamp;

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (owner.destroyed || owner.isAsset || ReferenceEquals(owner.go, null) || !owner.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, name = name };
			co.stack.Push(routine);
			running.Add(co);
			// As in Unity, a coroutine's first step runs before it counts as started, so a
			// StopCoroutine(name) made during that step stops only the copies already running.
			co.starting = true;
			Step(co);
			co.starting = false;
			return co;
		}

		internal static Coroutine StartByName(MonoBehaviour owner, string methodName, object value, bool hasValue)
		{
			foreach (Messages.Msg m in Messages.Methods(owner.GetType(), methodName))
			{
				if (!typeof(IEnumerator).IsAssignableFrom(m.method.ReturnType) || m.ps.Length > 1) continue;
				if (m.ps.Length == 1 && value != null && !m.ps[0].IsInstanceOfType(value)) continue;
				object[] args = m.ps.Length == 0 ? null : new[] { value };
				IEnumerator routine;
				try { routine = (IEnumerator)m.method.Invoke(owner, System.Reflection.BindingFlags.DoNotWrapExceptions, null, args, null); }
				catch (Exception e) { Debug.LogException(e); return null; }
				return Start(owner, routine, methodName);
			}
			Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
			return null;
		}

		// Runs the coroutine until its next yield, then records what it waits for.
		static void Step(Coroutine co)
		{
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Finish(co, false); return; }
				if (co.done) return;
				if (!more)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) { Finish(co, true); return; }
					continue;
				}
				object y = top.Current;
				co.wait = y;
				co.yieldFrame = Time.frames;
				co.yieldStamp = stamp;
				co.kind = NextFrame;
				if (y == null) return;
				if (y is WaitForSeconds) { co.kind = Seconds; co.until = Time.t + ((WaitForSeconds)y).seconds; return; }
				if (y is WaitForEndOfFrame) { co.kind = EndOfFrame; return; }
				if (y is WaitForFixedUpdate) { co.kind = FixedWait; return; }
				Coroutine other = y as Coroutine;
				if (other != null)
				{
					if (other.done) continue;
					co.kind = Routine;
					if (other.waiters == null) other.waiters = new List<Coroutine>();
					other.waiters.Add(co);
					return;
				}
				if (y is AsyncOperation) { co.kind = Async; return; }
				CustomYieldInstruction custom = y as CustomYieldInstruction;
				if (custom != null)
				{
					if (!KeepWaiting(co, custom)) continue;
					co.kind = Custom;
					return;
				}
				IEnumerator nested = y as IEnumerator;
				if (nested != null) { co.stack.Push(nested); continue; }
				return;
			}
		}

		static bool KeepWaiting(Coroutine co, CustomYieldInstruction custom)
		{
			try { return custom.keepWaiting; }
			catch (Exception e) { Debug.LogException(e); Finish(co, false); return true; }
		}

		internal static void Finish(Coroutine co, bool completed)
		{
			if (co.done) return;
			co.done = true;
			co.stack.Clear();
			if (!completed || co.waiters == null) return;
			foreach (Coroutine w in co.waiters.ToArray())
				if (!w.done && w.kind == Routine && ReferenceEquals(w.wait, co)) Step(w);
		}

		static bool Alive(Coroutine co)
		{
			if (co.done) return false;
			if (co.owner.destroyed) { co.done = true; return false; }
			return true;
		}

		// After Update: null, WaitForSeconds, AsyncOperation and custom waits.
		internal static void ResumeFrame()
		{
			foreach (Coroutine co in running.ToArray())
			{
				if (!Alive(co) || co.yieldFrame >= Time.frames) continue;
				bool go;
				switch (co.kind)
				{
					case NextFrame: go = true; break;
					case Seconds: go = Time.t + 1e-6 >= co.until; break;
					case Async: go = ((AsyncOperation)co.wait).isDone; break;
					case Custom: go = !KeepWaiting(co, (CustomYieldInstruction)co.wait); break;
					default: go = false; break;
				}
				if (go && !co.done) Step(co);
			}
			running.RemoveAll(c => c.done);
		}

		internal static void Resume(int kind)
		{
			stamp++;
			foreach (Coroutine co in running.ToArray())
				if (Alive(co) && co.kind == kind && co.yieldStamp != stamp) Step(co);
		}

		internal static void Stop(MonoBehaviour owner, string name, IEnumerator routine)
		{
			foreach (Coroutine co in running.ToArray())
			{
				if (co.done || co.starting || !ReferenceEquals(co.owner, owner)) continue;
				if (name != null ? co.name == name : co.stack.Count > 0 && Bottom(co) == routine) Finish(co, false);
			}
		}
		static IEnumerator Bottom(Coroutine co)
		{
			IEnumerator last = null;
			foreach (IEnumerator e in co.stack) last = e;
			return last;
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine co in running.ToArray())
				if (!co.done && ReferenceEquals(co.owner, owner)) Finish(co, false);
		}

		internal static void Clear() { running.Clear(); }
	}

	internal static class Invokes
	{
		sealed class Entry
		{
			internal MonoBehaviour owner;
			internal string name;
			internal double at;
			internal float repeat;
			internal bool cancelled;
		}
		static readonly List<Entry> entries = new List<Entry>();

		internal static void Add(MonoBehaviour owner, string name, float time, float repeat)
		{
			entries.Add(new Entry { owner = owner, name = name, at = Time.t + time, repeat = repeat });
		}

		internal static void Run()
		{
			foreach (Entry e in entries.ToArray())
			{
				if (e.cancelled || e.owner.destroyed) { e.cancelled = true; continue; }
				if (Time.t + 1e-6 < e.at) continue;
				if (e.repeat < 0f) e.cancelled = true;
				else e.at = e.repeat > 0f ? e.at + e.repeat : Time.t;
				Messages.Msg m = null;
				foreach (Messages.Msg x in Messages.Methods(e.owner.GetType(), e.name)) if (x.ps.Length == 0) { m = x; break; }
				if (m == null) Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.name + " couldn't be called.");
				else Messages.Invoke(e.owner, m.method, null);
			}
			entries.RemoveAll(e => e.cancelled);
		}

		internal static void Cancel(MonoBehaviour owner, string name)
		{
			foreach (Entry e in entries)
				if (ReferenceEquals(e.owner, owner) && (name == null || e.name == name)) e.cancelled = true;
		}

		internal static void Clear() { entries.Clear(); }
	}
}
