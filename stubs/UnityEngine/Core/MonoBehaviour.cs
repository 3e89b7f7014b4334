// Stand-in for the Unity engine (UnityEngine): MonoBehaviour (coroutines, Invoke, print)
using System.Collections;

namespace UnityEngine
{
	/// <summary>
	/// Hands coroutine and Invoke calls, with this behaviour as owner, to Coroutines and Invokes;
	/// print calls Debug.Log.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return Coroutines.StartByName(this, methodName, null, false); }
		public Coroutine StartCoroutine(string methodName, object value) { return Coroutines.StartByName(this, methodName, value, true); }
		public void StopCoroutine(string methodName) { Coroutines.Stop(this, methodName, null); }
		public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, null, routine); }
		public void StopAllCoroutines() { Coroutines.StopAll(this); }

		public void Invoke(string methodName, float time) { Invokes.Add(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Invokes.Add(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Invokes.Cancel(this, null); }
		public void CancelInvoke(string methodName) { Invokes.Cancel(this, methodName); }

		public static void print(object message) { Debug.Log(message); }
	}
}
