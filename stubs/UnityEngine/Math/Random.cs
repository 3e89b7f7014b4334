// Stand-in for the Unity engine (UnityEngine): Random, backed by System.Random with a settable seed
namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random();
		static int seedValue = System.Environment.TickCount;

		public static int seed { get { return seedValue; } set { seedValue = value; rng = new System.Random(value); } }
		// in [0, 1], both ends included
		public static float value { get { return (float)(rng.NextInt64(0, (1L << 24) + 1) / (double)(1 << 24)); } }
		public static float Range(float min, float max) { return min + (max - min) * value; }
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			return min < max ? rng.Next(min, max) : rng.Next(max + 1, min + 1);
		}
	}
}
