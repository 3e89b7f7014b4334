// Stand-in for the Unity engine (UnityEngine): assets — Texture, Texture2D, RenderTexture, Material, Shader, AudioClip, AnimationClip, Mesh
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
		public FilterMode filterMode { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		public void Apply() { }
	}

	public class RenderTexture : Texture
	{
		public RenderTexture() { }
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
	}

	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }

	// Shader.Find gives one object per name; global values are only recorded
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
		internal static readonly Dictionary<string, object> globals = new Dictionary<string, object>();

		public Shader() { }
		public static Shader Find(string name)
		{
			Shader s;
			if (name == null) return null;
			if (!found.TryGetValue(name, out s) || s == null)
			{
				s = new Shader { name = name };
				found[name] = s;
			}
			return s;
		}
		public static void SetGlobalMatrix(string propertyName, Matrix4x4 mat) { globals[propertyName] = mat; }
		public static void SetGlobalFloat(string propertyName, float value) { globals[propertyName] = value; }
		public static void SetGlobalColor(string propertyName, Color value) { globals[propertyName] = value; }
		public static void SetGlobalTexture(string propertyName, Texture value) { globals[propertyName] = value; }
	}

	// properties are kept in dictionaries; nothing is drawn
	public class Material : Object
	{
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

		public Material() { }
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			renderQueue = source.renderQueue;
			floats = new Dictionary<string, float>(source.floats);
			colors = new Dictionary<string, Color>(source.colors);
			textures = new Dictionary<string, Texture>(source.textures);
			offsets = new Dictionary<string, Vector2>(source.offsets);
			scales = new Dictionary<string, Vector2>(source.scales);
		}

		public Shader shader { get; set; }
		public int renderQueue { get; set; }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

		public bool HasProperty(string propertyName)
		{
			return floats.ContainsKey(propertyName) || colors.ContainsKey(propertyName) || textures.ContainsKey(propertyName)
				|| propertyName == "_MainTex" || propertyName == "_Color";
		}
		public float GetFloat(string propertyName) { float v; return floats.TryGetValue(propertyName, out v) ? v : 0f; }
		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
		public Color GetColor(string propertyName) { Color v; return colors.TryGetValue(propertyName, out v) ? v : Color.white; }
		public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }
		public Texture GetTexture(string propertyName) { Texture v; return textures.TryGetValue(propertyName, out v) ? v : null; }
		public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
		public Vector2 GetTextureOffset(string propertyName) { Vector2 v; return offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }
		public Vector2 GetTextureScale(string propertyName) { Vector2 v; return scales.TryGetValue(propertyName, out v) ? v : Vector2.one; }
		public void SetTextureScale(string propertyName, Vector2 scale) { scales[propertyName] = scale; }
	}

	// length is settable by whoever builds the asset (default 1 s)
	public class AudioClip : Object
	{
		public AudioClip() { length = 1f; }
		public float length { get; set; }
	}

	public class AnimationClip : Object
	{
		public AnimationClip() { length = 1f; }
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	public class Mesh : Object
	{
		Vector3[] verts = new Vector3[0];
		Color[] cols = new Color[0];
		public Mesh() { }
		public Vector3[] vertices { get { return verts; } set { verts = value ?? new Vector3[0]; } }
		public Color[] colors { get { return cols; } set { cols = value ?? new Color[0]; } }
		public Color32[] colors32
		{
			get { Color32[] r = new Color32[colors.Length]; for (int i = 0; i < r.Length; i++) r[i] = colors[i]; return r; }
			set { if (value == null) { colors = null; return; } Color[] c = new Color[value.Length]; for (int i = 0; i < c.Length; i++) c[i] = value[i]; colors = c; }
		}
		public int vertexCount { get { return verts.Length; } }
		public Bounds bounds
		{
			get
			{
				if (vertexCount == 0) return new Bounds(Vector3.zero, Vector3.zero);
				Bounds b = new Bounds(vertices[0], Vector3.zero);
				foreach (Vector3 v in vertices) b.Encapsulate(v);
				return b;
			}
		}
		public void Clear() { vertices = null; colors = null; }
		public void RecalculateBounds() { }
		public void RecalculateNormals() { }
		// vertices moved by each instance's matrix; colours kept when every part has them
		public void CombineMeshes(CombineInstance[] combine)
		{
			List<Vector3> v = new List<Vector3>();
			List<Color> c = new List<Color>();
			bool allColors = true;
			foreach (CombineInstance ci in combine)
			{
				if (ci.mesh == null) continue;
				foreach (Vector3 p in ci.mesh.vertices) v.Add(ci.transform.MultiplyPoint(p));
				if (ci.mesh.colors.Length == ci.mesh.vertexCount) c.AddRange(ci.mesh.colors); else allColors = false;
			}
			vertices = v.ToArray();
			colors = allColors && c.Count == v.Count ? c.ToArray() : null;
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public int subMeshIndex { get; set; }
		public Matrix4x4 transform { get; set; }
	}
}
