/*
 * Base behaviour giving subclasses a per-object switchable debug logger, compiled out unless
 * building in the editor or with GLOBAL_DEBUGGING_ENABLED.
 */
using UnityEngine;
using System.Diagnostics;

public class CommonBehaviour : MonoBehaviour
{
	[SerializeField] private bool debugThis = true;

	[Conditional("GLOBAL_DEBUGGING_ENABLED"), Conditional("UNITY_EDITOR")]
	public void
	PrintDebug(
		string message)
	{
		if(this.debugThis)
		{
			// Frame 1 is PrintDebug's caller, so the log shows where the message was sent from.
			StackTrace stackTrace = new StackTrace(new StackFrame(1, true));

			UnityEngine.Debug.Log(
					Time.frameCount.ToString()
					+ '/' + this.GetType()
					+ '[' + this.name + "]: "
					+ message
					+ "\n"
					+ stackTrace);
		}

		return;
	}
}
