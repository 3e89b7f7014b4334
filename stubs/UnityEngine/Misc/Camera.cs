// Stand-in for the Unity engine (UnityEngine): Camera (a real projection from the camera's transform; screen from Screen.width/height)
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		Rect viewport = new Rect(0f, 0f, 1f, 1f);
		bool customWorldToCamera;
		Matrix4x4 worldToCamera;

		public Camera()
		{
			fieldOfView = 60f; orthographicSize = 5f; nearClipPlane = 0.3f; farClipPlane = 1000f;
			cullingMask = -1; backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		}

		// the first enabled camera tagged MainCamera, else the first enabled camera
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Object o in Object.FindObjectsOfType(typeof(Camera)))
				{
					Camera c = o as Camera;
					if (c == null || !c.enabled || !c.gameObject.activeInHierarchy) continue;
					if (c.CompareTag("MainCamera")) return c;
					if (first == null) first = c;
				}
				// When no enabled camera is tagged MainCamera, this stub falls back to the first
				// enabled camera of any tag. Unity returns null in that case, so a scene whose
				// only camera is untagged gets a camera here but null in Unity.
				return first;
			}
		}

		public bool orthographic { get; set; }
		public float orthographicSize { get; set; }
		public float fieldOfView { get; set; }
		public float nearClipPlane { get; set; }
		public float farClipPlane { get; set; }
		public int cullingMask { get; set; }
		public Color backgroundColor { get; set; }
		public RenderTexture targetTexture { get; set; }
		public float aspect { get { return pixelHeight > 0f ? pixelWidth / pixelHeight : 1f; } }
		public Rect pixelRect
		{
			get { return new Rect(viewport.x * Screen.width, viewport.y * Screen.height, viewport.width * Screen.width, viewport.height * Screen.height); }
			set { viewport = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
		}
		public float pixelWidth { get { return pixelRect.width; } }
		public float pixelHeight { get { return pixelRect.height; } }

		// camera space looks down -z (as OpenGL / Unity's camera matrices)
		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				if (customWorldToCamera) return worldToCamera;
				return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
			}
			set { worldToCamera = value; customWorldToCamera = true; }
		}
		public Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }
		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (orthographic)
				{
					float h = orthographicSize, w = h * aspect;
					return Matrix4x4.Ortho(-w, w, -h, h, nearClipPlane, farClipPlane);
				}
				return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
			}
		}

		// viewport: x, y in 0..1 from the bottom left; z is the distance in front of the camera
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 c = worldToCameraMatrix.MultiplyPoint(position);
			Vector4 clip = projectionMatrix * new Vector4(c.x, c.y, c.z, 1f);
			float w = orthographic || clip.w == 0f ? 1f : clip.w;
			return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -c.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float d = position.z, x = position.x * 2f - 1f, y = position.y * 2f - 1f;
			Vector3 c;
			if (orthographic) c = new Vector3(x * orthographicSize * aspect, y * orthographicSize, -d);
			else
			{
				float t = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
				c = new Vector3(x * t * aspect * d, y * t * d, -d);
			}
			return cameraToWorldMatrix.MultiplyPoint(c);
		}
		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
		}
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 far = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f));
			return new Ray(near, far - near);
		}
		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
	}
}
