// Stand-in for the Unity engine (UnityEngine): Physics, Rigidbody, colliders, Collision, RaycastHit, ContactPoint, ForceMode.
// Plain physics: bodies move by velocity and gravity; contacts and rays use the colliders' world bounds (axis-aligned boxes).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public class Collider : Component
	{
		public Collider() { enabled = true; }
		public bool enabled { get; set; }
		public bool isTrigger { get; set; }
		// the Rigidbody on this object or the nearest parent
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}
		// world bounds of a local box, through the transform's matrix
		public Bounds bounds { get { return LocalBounds(out Vector3 c, out Vector3 s) ? WorldBox(c, s) : new Bounds(transform.position, Vector3.zero); } }
		internal virtual bool LocalBounds(out Vector3 center, out Vector3 size) { center = Vector3.zero; size = Vector3.one; return true; }
		Bounds WorldBox(Vector3 c, Vector3 s)
		{
			Matrix4x4 m = transform.localToWorldMatrix;
			Bounds b = new Bounds(m.MultiplyPoint3x4(c), Vector3.zero);
			for (int i = 0; i < 8; i++)
				b.Encapsulate(m.MultiplyPoint3x4(c + Vector3.Scale(s * 0.5f, new Vector3((i & 1) == 0 ? -1f : 1f, (i & 2) == 0 ? -1f : 1f, (i & 4) == 0 ? -1f : 1f))));
			return b;
		}
		internal bool Live { get { return this != null && enabled && gameObject.activeInHierarchy; } }
	}

	public class BoxCollider : Collider
	{
		public BoxCollider() { size = Vector3.one; }
		public Vector3 center { get; set; }
		public Vector3 size { get; set; }
		internal override bool LocalBounds(out Vector3 c, out Vector3 s) { c = center; s = size; return true; }
	}

	public class SphereCollider : Collider
	{
		public SphereCollider() { radius = 0.5f; }
		public Vector3 center { get; set; }
		public float radius { get; set; }
		/// <summary>
		/// The sphere becomes its bounding cube in this stub, so contacts and ray hits near the
		/// cube's corners count. Unity tests the real sphere, which would miss there.
		/// </summary>
		internal override bool LocalBounds(out Vector3 c, out Vector3 s) { c = center; s = Vector3.one * radius * 2f; return true; }
	}

	public class Rigidbody : Component
	{
		public Rigidbody() { mass = 1f; angularDrag = 0.05f; useGravity = true; detectCollisions = true; }

		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get; set; }
		public float drag { get; set; }
		public float angularDrag { get; set; }
		public bool useGravity { get; set; }
		public bool isKinematic { get; set; }
		public bool detectCollisions { get; set; }
		public bool freezeRotation { get; set; }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		internal bool sleeping;

		// forces act over one fixed step
		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z), ForceMode.Force); }
		public void AddForce(float x, float y, float z, ForceMode mode) { AddForce(new Vector3(x, y, z), mode); }
		/// <summary>
		/// The velocity changes at once in this stub, so reading velocity right after AddForce
		/// already shows the change. Unity applies added forces during the next physics step.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode) { if (!isKinematic) { velocity += Change(force, mode); sleeping = false; } }
		public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
		/// <summary>
		/// Torque is divided by mass in this stub, where Unity divides it by the body's inertia
		/// tensor.
		/// </summary>
		public void AddTorque(Vector3 torque, ForceMode mode) { if (!isKinematic && !freezeRotation) { angularVelocity += Change(torque, mode); sleeping = false; } }
		Vector3 Change(Vector3 f, ForceMode mode)
		{
			float m = mass > 0f ? mass : 1f;
			switch (mode)
			{
				case ForceMode.Impulse: return f / m;
				case ForceMode.VelocityChange: return f;
				case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
				default: return f / m * Time.fixedDeltaTime;
			}
		}
		public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

		internal void Integrate(float dt)
		{
			if (useGravity) velocity += Physics.gravity * dt;
			if (drag > 0f) velocity *= Mathf.Clamp01(1f - drag * dt);
			if (angularDrag > 0f) angularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
			if (velocity.sqrMagnitude > 0f) transform.position += velocity * dt;
			Vector3 w = freezeRotation ? Vector3.zero : angularVelocity;
			if (w.sqrMagnitude > 0f) transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * transform.rotation;
		}
	}

	public struct ContactPoint
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public Collider thisCollider { get; internal set; }
		public Collider otherCollider { get; internal set; }
	}

	// what a GameObject is told about the other party
	public class Collision
	{
		public Collider collider { get; internal set; }
		public Rigidbody rigidbody { get; internal set; }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
		public Vector3 relativeVelocity { get; internal set; }
		public ContactPoint[] contacts { get; internal set; }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = -1;
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		static Dictionary<(Collider, Collider), bool> touching = new Dictionary<(Collider, Collider), bool>();
		static HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();

		static Physics() { EngineHost.Resetting += () => { touching.Clear(); ignored.Clear(); gravity = new Vector3(0f, -9.81f, 0f); }; }

		static (Collider, Collider) Key(Collider a, Collider b) { return a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a); }

		static List<Collider> LiveColliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider c = o as Collider;
				if (c != null && c.Live) list.Add(c);
			}
			return list;
		}

		// one fixed step: move the bodies, then tell colliders that start, keep or stop touching
		internal static void Step(float dt)
		{
			foreach (Object o in Object.FindObjectsOfType(typeof(Rigidbody)))
			{
				Rigidbody rb = o as Rigidbody;
				if (rb != null && !rb.isKinematic && !rb.sleeping && rb.gameObject.activeInHierarchy) rb.Integrate(dt);
			}
			List<Collider> cols = LiveColliders();
			List<Bounds> bounds = new List<Bounds>();
			List<Rigidbody> bodies = new List<Rigidbody>();
			foreach (Collider c in cols) { bounds.Add(c.bounds); bodies.Add(c.attachedRigidbody); }
			Dictionary<(Collider, Collider), bool> now = new Dictionary<(Collider, Collider), bool>();
			// Overlapping solid colliders only receive messages in this stub and are never pushed
			// apart, whereas Unity's solver separates them.
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++)
				{
					Rigidbody ra = bodies[i], rb = bodies[j];
					if (ra == null && rb == null) continue;
					if (ra == rb) continue;
					if ((ra != null && !ra.detectCollisions) || (rb != null && !rb.detectCollisions)) continue;
					var key = Key(cols[i], cols[j]);
					if (ignored.Contains(key) || !bounds[i].Intersects(bounds[j])) continue;
					now[key] = cols[i].isTrigger || cols[j].isTrigger;
				}
			var before = touching;
			touching = now;
			foreach (var pair in now)
			{
				Collider a = pair.Key.Item1, b = pair.Key.Item2;
				bool trigger = pair.Value;
				if (!before.ContainsKey(pair.Key))
				{
					if (trigger) { Send(a, "OnTriggerEnter", b); Send(b, "OnTriggerEnter", a); }
					else { Send(a, "OnCollisionEnter", Contact(a, b)); Send(b, "OnCollisionEnter", Contact(b, a)); }
				}
				else if (trigger) { Send(a, "OnTriggerStay", b); Send(b, "OnTriggerStay", a); }
			}
			// Only trigger pairs get Stay and Exit messages in this stub. Unity also sends
			// OnCollisionStay and OnCollisionExit for solid contacts.
			foreach (var pair in before)
			{
				if (now.ContainsKey(pair.Key)) continue;
				Collider a = pair.Key.Item1, b = pair.Key.Item2;
				if (a == null || b == null) continue;
				if (pair.Value) { Send(a, "OnTriggerExit", b); Send(b, "OnTriggerExit", a); }
			}
		}

		// the collider's object hears it, and so does its Rigidbody's object
		static void Send(Collider self, string message, object arg)
		{
			if (self == null || !self.gameObject.activeInHierarchy) return;
			GameObject go = self.gameObject;
			Rigidbody rb = self.attachedRigidbody;
			go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			if (rb != null && rb.gameObject != go && rb.gameObject.activeInHierarchy) rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}

		static Collision Contact(Collider self, Collider other)
		{
			Bounds a = self.bounds, b = other.bounds;
			Vector3 pa = a.ClosestPoint(b.center), pb = b.ClosestPoint(a.center);
			// This stub reports one contact: its point lies midway between the two boxes' closest
			// points, and its normal runs along the line between the box centers. Unity reports
			// its contacts and normals from the actual collider surfaces.
			Vector3 n = (a.center - b.center).normalized;
			Rigidbody ra = self.attachedRigidbody, rb = other.attachedRigidbody;
			Vector3 va = ra != null ? ra.velocity : Vector3.zero, vb = rb != null ? rb.velocity : Vector3.zero;
			ContactPoint cp = new ContactPoint { point = (pa + pb) * 0.5f, normal = n, thisCollider = self, otherCollider = other };
			return new Collision { collider = other, rigidbody = rb, relativeVelocity = va - vb, contacts = new[] { cp } };
		}

		internal static bool Hit(Collider c, Ray ray, float distance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Bounds b = c.bounds;
			float d;
			if (!b.IntersectRay(ray, out d) || d > distance) return false;
			Vector3 p = ray.GetPoint(d), n = -ray.direction;
			Vector3 min = b.min, max = b.max;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(p[i] - min[i]) < 1e-4f) { n = Vector3.zero; n[i] = -1f; break; }
				if (Mathf.Abs(p[i] - max[i]) < 1e-4f) { n = Vector3.zero; n[i] = 1f; break; }
			}
			hit = new RaycastHit { point = p, normal = n, distance = d, collider = c };
			return true;
		}

		public static RaycastHit[] RaycastAll(Ray ray, float distance) { return RaycastAll(ray, distance, DefaultRaycastLayers); }
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in LiveColliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				RaycastHit h;
				if (Hit(c, ray, distance, out h)) hits.Add(h);
			}
			hits.Sort((x, y) => x.distance.CompareTo(y.distance));
			return hits.ToArray();
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { return Raycast(new Ray(origin, direction), out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			RaycastHit[] hits = RaycastAll(ray, distance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, AllLayers); }
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			List<Collider> list = new List<Collider>();
			foreach (Collider c in LiveColliders())
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.bounds.SqrDistance(position) <= radius * radius) list.Add(c);
			return list.ToArray();
		}
	}
}
