// Stand-in for the Unity engine (UnityEngine): GUI, GUIStyle, GUIStyleState, Gizmos, Graphics, RenderSettings, LayerMask (nothing is drawn)
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		public static void Box(Rect position, string text) { }
		public static void Label(Rect position, string text) { }
		public static void DrawTexture(Rect position, Texture image) { }
	}

	public class GUIStyleState
	{
		public Color textColor { get; set; }
	}

	public class GUIStyle
	{
		public GUIStyle() { normal = new GUIStyleState(); }
		public GUIStyleState normal { get; set; }
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawSphere(Vector3 center, float radius) { }
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
	}

	public static class RenderSettings
	{
		public static Color fogColor { get; set; } = Color.gray;
	}

	// built-in layers, then the project's layers numbered from 8 in the order first asked for
	public struct LayerMask
	{
		static readonly Dictionary<int, string> names = new Dictionary<int, string> { { 0, "Default" }, { 1, "TransparentFX" }, { 2, "Ignore Raycast" }, { 4, "Water" }, { 5, "UI" } };

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			foreach (var kv in names) if (kv.Value == layerName) return kv.Key;
			// This stub gives an unknown name the next free layer from 8 up, where Unity returns
			// -1 for any layer not defined in the project. A misspelled name therefore gets its
			// own layer here instead of -1.
			int next = 8;
			while (names.ContainsKey(next)) next++;
			if (next > 31) return -1;
			names[next] = layerName;
			return next;
		}
		public static string LayerToName(int layer) { string n; return names.TryGetValue(layer, out n) ? n : ""; }
	}
}
