// Stand-in for the Unity engine (UnityEngine): Handheld, SystemInfo, DeviceType, FullScreenMovieControlMode, Profiler, AndroidJavaObject/AndroidJavaClass/AndroidJNI (no device, no Java)
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public enum DeviceType { Handheld = 1 }
	public enum FullScreenMovieControlMode { Full = 0 }

	public static class Handheld
	{
		/// <summary>
		/// Vibrate does nothing in this stub, while Unity vibrates the device on a real handheld.
		/// </summary>
		public static void Vibrate() { }
		// there is no movie player: the movie counts as shown at once
		public static bool PlayFullScreenMovie(string path) { return PlayFullScreenMovie(path, Color.black, FullScreenMovieControlMode.Full); }
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
		{
			Debug.Log("Handheld.PlayFullScreenMovie(" + path + "): no movie player on this stand-in");
			return true;
		}
	}

	public static class SystemInfo
	{
		static string uniqueId;
		/// <summary>
		/// Model, name, type and vibration support are fixed values in this stub, whereas Unity
		/// reports the running device's own values.
		/// </summary>
		public static string deviceModel { get { return "StandIn Device"; } }
		public static string deviceName { get { return "StandIn"; } }
		public static DeviceType deviceType { get { return DeviceType.Handheld; } }
		public static bool supportsVibration { get { return true; } }
		// a test may name another GPU
		public static string graphicsDeviceName { get; set; } = "StandIn GPU";
		// stable per machine
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (uniqueId == null)
				{
					byte[] h = MD5.HashData(Encoding.UTF8.GetBytes(Environment.MachineName));
					uniqueId = Convert.ToHexString(h).ToLowerInvariant();
				}
				return uniqueId;
			}
		}
	}

	public static class Profiler
	{
		public static bool enabled { get; set; }
		public static bool enableBinaryLog { get; set; }
		public static string logFile { get; set; }
		public static uint usedHeapSize { get { return (uint)Math.Min(GC.GetTotalMemory(false), uint.MaxValue); } }
	}

	// calls into Java answer default values and are logged
	public class AndroidJavaObject : IDisposable
	{
		readonly string className;

		public AndroidJavaObject(string className, params object[] args) { this.className = className; Debug.Log("AndroidJavaObject(" + className + "): no Java on this stand-in"); }
		internal AndroidJavaObject(string className, bool quiet) { this.className = className; }

		T Answer<T>(string what, string member) { Debug.Log(className + "." + what + "(" + member + "): no Java on this stand-in"); return default(T); }
		public ReturnType Call<ReturnType>(string methodName, params object[] args) { return Answer<ReturnType>("Call", methodName); }
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return Answer<ReturnType>("CallStatic", methodName); }
		public FieldType GetStatic<FieldType>(string fieldName) { return Answer<FieldType>("GetStatic", fieldName); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, true) { Debug.Log("AndroidJavaClass(" + className + "): no Java on this stand-in"); }
	}

	public static class AndroidJNI
	{
		public static int AttachCurrentThread() { return 0; }
	}
}
