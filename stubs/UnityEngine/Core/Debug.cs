// Stand-in for the Unity engine (UnityEngine): Debug (log lines go to standard output)
using System;

namespace UnityEngine
{
	public static class Debug
	{
		// The player runs the shipped, non-debug build; a test that needs the debug path may set it.
		public static bool isDebugBuild { get; set; }

		public static void Log(object message) { Write(null, message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
		public static void LogError(object message) { EngineHost.ErrorCount++; Write("Error: ", message); }
		public static void LogException(Exception exception) { EngineHost.ErrorCount++; Write("Exception: ", exception); }

		static void Write(string prefix, object message)
		{
			if (!EngineHost.LogToConsole) return;
			string text = message == null ? "Null" : message.ToString();
			Console.Out.WriteLine(prefix == null ? text : prefix + text);
		}
	}
}
