// Stand-in for the Unity engine (UnityEngine): Time (simulated: one frame is 1/30 s of real time)
namespace UnityEngine
{
	public static class Time
	{
		internal const float FrameLength = 1f / 30f;
		internal static double t, unscaled, fixedT, levelLoad, fixedAccum;
		internal static float dt, udt;
		internal static int frames;
		internal static bool inFixed;
		static float scale = 1f, fixedStep = 0.02f;

		public static float time { get { return (float)(inFixed ? fixedT : t); } }
		public static float deltaTime { get { return inFixed ? fixedStep : dt; } }
		public static float fixedDeltaTime { get { return fixedStep; } set { fixedStep = value; } }
		public static float timeScale { get { return scale; } set { scale = value < 0f ? 0f : value; } }
		public static float realtimeSinceStartup { get { return (float)unscaled; } }
		public static float timeSinceLevelLoad { get { return (float)(t - levelLoad); } }
		public static int frameCount { get { return frames; } }

		internal static void BeginFrame()
		{
			frames++;
			// Every frame advances exactly 1/30 s here, whatever real time passed, while Unity
			// measures the time that actually elapsed.
			udt = FrameLength;
			unscaled += udt;
			dt = udt * scale;
			t += dt;
		}

		internal static void Reset()
		{
			t = unscaled = fixedT = levelLoad = fixedAccum = 0;
			dt = udt = 0f;
			frames = 0;
			inFixed = false;
			scale = 1f;
			fixedStep = 0.02f;
		}
	}
}
