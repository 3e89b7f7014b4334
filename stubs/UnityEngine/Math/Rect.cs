// Stand-in for the Unity engine (UnityEngine): Rect
using System.Globalization;

namespace UnityEngine
{
	public struct Rect
	{
		float m_x, m_y, m_w, m_h;

		public Rect(float left, float top, float width, float height) { m_x = left; m_y = top; m_w = width; m_h = height; }
		public Rect(Rect source) { m_x = source.m_x; m_y = source.m_y; m_w = source.m_w; m_h = source.m_h; }

		public float x { get { return m_x; } set { m_x = value; } }
		public float y { get { return m_y; } set { m_y = value; } }
		public float width { get { return m_w; } set { m_w = value; } }
		public float height { get { return m_h; } set { m_h = value; } }
		// setting a min edge keeps the max edge where it is; setting a max edge changes the size
		public float xMin { get { return m_x; } set { float old = xMax; m_x = value; m_w = old - m_x; } }
		public float yMin { get { return m_y; } set { float old = yMax; m_y = value; m_h = old - m_y; } }
		public float xMax { get { return m_x + m_w; } set { m_w = value - m_x; } }
		public float yMax { get { return m_y + m_h; } set { m_h = value - m_y; } }

		public static bool operator ==(Rect lhs, Rect rhs) { return lhs.m_x == rhs.m_x && lhs.m_y == rhs.m_y && lhs.m_w == rhs.m_w && lhs.m_h == rhs.m_h; }
		public static bool operator !=(Rect lhs, Rect rhs) { return !(lhs == rhs); }
		/// <summary>
		/// Comparing through == makes a Rect holding NaN unequal even to itself here, while Unity's
		/// Equals compares each field with float.Equals, where NaN equals NaN.
		/// </summary>
		public override bool Equals(object other) { return other is Rect r && this == r; }
		public override int GetHashCode() { return m_x.GetHashCode() ^ (m_w.GetHashCode() << 2) ^ (m_y.GetHashCode() >> 2) ^ (m_h.GetHashCode() >> 1); }
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", m_x, m_y, m_w, m_h); }
	}
}
