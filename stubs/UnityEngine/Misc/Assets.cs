// Stand-in for the Unity engine (UnityEngine): assets — Texture, Texture2D, RenderTexture, Material, Shader, AudioClip, AnimationClip, Mesh
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class RenderTexture : Texture
	{
		public RenderTexture() { }
	}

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
			// Any non-null name yields a shader here, created on first request, while Unity's
			// Shader.Find returns null for a name it cannot find.
			if (!found.TryGetValue(name, out s) || s == null)
			{
				s = new Shader { name = name };
				found[name] = s;
			}
			return s;
		}
		public static void SetGlobalMatrix(string propertyName, Matrix4x4 mat) { globals[propertyName] = mat; }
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

		public float GetFloat(string propertyName) { float v; return floats.TryGetValue(propertyName, out v) ? v : 0f; }
		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
		public Texture GetTexture(string propertyName) { Texture v; return textures.TryGetValue(propertyName, out v) ? v : null; }
		public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
		public Vector2 GetTextureOffset(string propertyName) { Vector2 v; return offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }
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
		/// <summary>
		/// This length is settable here and is 1 second by default, while in Unity an
		/// AnimationClip's length is read-only and comes from the clip's own data.
		/// </summary>
		public float length { get; set; }
	}

	public class Mesh : Object
	{
		Vector3[] verts = new Vector3[0];
		Color[] cols = new Color[0];
		public Mesh() { }
		/// <summary>
		/// The getter hands back the stored array itself, so writes into it change the mesh, while
		/// Unity's Mesh.vertices returns a fresh copy on every read.
		/// </summary>
		public Vector3[] vertices { get { return verts; } set { verts = value ?? new Vector3[0]; } }
		public Color[] colors { get { return cols; } set { cols = value ?? new Color[0]; } }
		public Color32[] colors32
		{
			get { Color32[] r = new Color32[colors.Length]; for (int i = 0; i < r.Length; i++) r[i] = colors[i]; return r; }
			set { if (value == null) { colors = null; return; } Color[] c = new Color[value.Length]; for (int i = 0; i < c.Length; i++) c[i] = value[i]; colors = c; }
		}
		public int vertexCount { get { return verts.Length; } }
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
		public Matrix4x4 transform { get; set; }
	}
}
