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
		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (v.sqrMagnitude <= 1f) return v;
				}
			}
		}
		public static Vector2 insideUnitCircle
		{
			get
			{
				while (true)
				{
					Vector2 v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
					if (v.sqrMagnitude <= 1f) return v;
				}
			}
		}
		public static Vector3 onUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 v = insideUnitSphere;
					if (v.sqrMagnitude > 1e-6f) return v.normalized;
				}
			}
		}
		public static Quaternion rotation
		{
			get
			{
				while (true)
				{
					Quaternion q = new Quaternion(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					float m = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
					if (m > 1e-6f && m <= 1f) { m = Mathf.Sqrt(m); return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m); }
				}
			}
		}
	}
}
