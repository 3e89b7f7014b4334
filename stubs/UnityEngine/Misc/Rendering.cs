// Stand-in for the Unity engine (UnityEngine): Renderer, MeshRenderer, MeshFilter (nothing is drawn; state only)
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] shared;
		bool instanced;

		public Renderer() { enabled = true; }
		public bool enabled { get; set; }
		public bool isVisible { get { return enabled && gameObject != null && gameObject.activeInHierarchy; } }

		// a renderer nobody gave a material uses a blank one
		public Material sharedMaterial
		{
			get { Material[] m = sharedMaterials; return m.Length > 0 ? m[0] : null; }
			set { Material[] m = (Material[])sharedMaterials.Clone(); if (m.Length == 0) m = new Material[1]; m[0] = value; shared = m; instanced = false; }
		}
		public Material[] sharedMaterials
		{
			get { if (shared == null) shared = new Material[] { new Material { name = "Default-Material" } }; return shared; }
			set { shared = value != null ? (Material[])value.Clone() : new Material[0]; instanced = false; }
		}
		// first read makes this renderer's own copies, as Unity does
		public Material material
		{
			get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
			set { sharedMaterial = value; instanced = true; }
		}
		public Material[] materials
		{
			get
			{
				if (!instanced)
				{
					Material[] m = (Material[])sharedMaterials.Clone();
					for (int i = 0; i < m.Length; i++)
						if (m[i] != null) m[i] = new Material(m[i]) { name = m[i].name + " (Instance)" };
					shared = m;
					instanced = true;
				}
				return (Material[])shared.Clone();
			}
			set { sharedMaterials = value; instanced = true; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class MeshFilter : Component
	{
		Mesh shared;
		bool instanced;

		public Mesh sharedMesh { get { return shared; } set { shared = value; instanced = false; } }
		// first read makes this filter's own copy, as Unity does
		public Mesh mesh
		{
			get
			{
				if (!instanced && shared != null)
				{
					Mesh m = new Mesh { name = shared.name + " Instance", vertices = (Vector3[])shared.vertices.Clone(), colors = (Color[])shared.colors.Clone() };
					shared = m;
					instanced = true;
				}
				return shared;
			}
			set { shared = value; instanced = true; }
		}
	}
}
