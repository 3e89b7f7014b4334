using UnityEngine;

/// <summary>
/// Runs coroutines for objects that may be deactivated or destroyed before the coroutine ends. It
/// lives on its own object that survives scene loads, made the first time it is needed.
/// </summary>
public class SafeCoroutineRunner : MonoBehaviour
{
	private static SafeCoroutineRunner runner;

	public static SafeCoroutineRunner instance
	{
		get
		{
			if (runner == null)
			{
				GameObject go = new GameObject();
				go.name = "SafeCoroutineRunner";
				DontDestroyOnLoad(go);
				runner = go.AddComponent<SafeCoroutineRunner>();
			}
			return runner;
		}
	}
}
