// Stand-in of the Unity engine's physics: box colliders from their transform, raycasts,
// rigidbodies integrated each FixedUpdate, trigger messages, CharacterController.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Flags] public enum CollisionFlags { None = 0, Sides = 1 }

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Vector2 textureCoord;
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Rigidbody attachedRigidbody
		{
			get { for (Transform t = transform; t != null; t = t.parent) { Rigidbody r = t.GetComponent<Rigidbody>(); if (r != null) return r; } return null; }
		}
		// the box in the transform's local space: a BoxCollider's centre and size, else a unit cube
		internal virtual Vector3 BoxCenter { get { return Vector3.zero; } }
		internal virtual Vector3 BoxSize { get { return Vector3.one; } }
		/// <summary>The world-aligned box around the (possibly turned) collider box.</summary>
		public Bounds bounds
		{
			get
			{
				Vector3 c = BoxCenter, e = BoxSize * 0.5f, lo = Vector3.zero, hi = Vector3.zero;
				for (int i = 0; i < 8; i++)
				{
					Vector3 w = transform.TransformPoint(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z));
					lo = i == 0 ? w : Vector3.Min(lo, w); hi = i == 0 ? w : Vector3.Max(hi, w);
				}
				return new Bounds((lo + hi) * 0.5f, hi - lo);
			}
		}
		internal bool Live { get { return enabled && !pDestroyed && gameObject.activeInHierarchy; } }

		// the nearest entry of the ray into the box within maxDistance; a ray starting inside misses
		internal bool Cast(Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Vector3 o = transform.InverseTransformPoint(origin), d = transform.InverseTransformPoint(origin + dir) - o;
			Vector3 lo = BoxCenter - BoxSize * 0.5f, hi = BoxCenter + BoxSize * 0.5f;
			const float eps = 1e-4f;
			if (o.x > lo.x + eps && o.x < hi.x - eps && o.y > lo.y + eps && o.y < hi.y - eps && o.z > lo.z + eps && o.z < hi.z - eps) return false;
			float tin = float.NegativeInfinity, tout = float.PositiveInfinity;
			int axis = 1; float side = 1;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-9f) { if (o[i] < lo[i] - eps || o[i] > hi[i] + eps) return false; continue; }
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				if (t1 > t2) { float k = t1; t1 = t2; t2 = k; }
				if (t1 > tin) { tin = t1; axis = i; side = d[i] > 0 ? -1 : 1; }
				tout = Math.Min(tout, t2);
			}
			if (tin > tout || tin < -eps || tin > maxDistance) return false;
			tin = Math.Max(tin, 0);
			Vector3 n = Vector3.zero; n[axis] = side;
			Vector3 q = o + d * tin, size = BoxSize;
			float u = (q.x - lo.x) / size.x, v = (q.y - lo.y) / size.y, w = (q.z - lo.z) / size.z;
			hit.point = origin + dir * tin;
			hit.normal = (transform.rotation * n).normalized;
			hit.distance = tin;
			hit.collider = this;
			hit.textureCoord = axis == 0 ? new Vector2(w, v) : axis == 1 ? new Vector2(u, w) : new Vector2(u, v);
			return true;
		}
	}
	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero, size = Vector3.one;
		internal override Vector3 BoxCenter { get { return center; } }
		internal override Vector3 BoxSize { get { return size; } }
	}
	public class MeshCollider : Collider { public Mesh sharedMesh; }

	/// <summary>A plain body: forces and torques gathered through the step, gravity, drag, then
	/// the move; it rests on top of the non-trigger boxes it falls into. Its turning inertia is
	/// taken as its mass.</summary>
	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public float mass = 1, drag, angularDrag = 0.05f;
		public bool useGravity = true, isKinematic;
		internal Vector3 pAccel, pAngAccel;
		public void AddForce(Vector3 f) { pAccel += f / mass; }
		public void AddRelativeForce(Vector3 f) { AddForce(transform.TransformDirection(f)); }
		public void AddTorque(Vector3 t) { pAngAccel += t / mass; }

		internal void Integrate(float dt)
		{
			if (!isKinematic)
			{
				velocity += (pAccel + (useGravity ? Physics.gravity : Vector3.zero)) * dt;
				velocity *= Mathf.Clamp01(1 - drag * dt);
				angularVelocity = (angularVelocity + pAngAccel * dt) * Mathf.Clamp01(1 - angularDrag * dt);
				transform.position += velocity * dt;
				float w = angularVelocity.magnitude;
				if (w > 1e-6f) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity / w) * transform.rotation;
			}
			pAccel = pAngAccel = Vector3.zero;
		}

		// the body's own box, or its position as a point
		internal Bounds Box
		{
			get { Collider c = GetComponent<Collider>(); return c != null && c.Live ? c.bounds : new Bounds(transform.position, Vector3.zero); }
		}

		// ground: the boxes of the non-trigger colliders without a body
		internal void Rest(List<Bounds> ground)
		{
			if (isKinematic || velocity.y > 0) return;
			foreach (Bounds g in ground)
			{
				Bounds b = Box;
				if (Physics.Overlap(b, g, true))
				{
					transform.position += new Vector3(0, g.max.y - b.min.y, 0);
					velocity = new Vector3(velocity.x, 0, velocity.z);
				}
			}
		}
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static readonly HashSet<KeyValuePair<Rigidbody, Collider>> gInside = new HashSet<KeyValuePair<Rigidbody, Collider>>();
		static GameObject gMouseDownOn;

		internal static List<Collider> Colliders()
		{
			return EngineHost.FindAll<Collider>().FindAll(c => c.enabled);
		}

		/// <summary>One physics step after FixedUpdate: bodies move and rest, then trigger
		/// overlaps that began or ended send OnTriggerEnter/OnTriggerExit to the body's object.</summary>
		internal static void Step()
		{
			List<Collider> colliders = Colliders();
			List<Rigidbody> bodies = EngineHost.FindAll<Rigidbody>();
			// no body moves these boxes, and no script runs while the bodies move
			List<Bounds> ground = new List<Bounds>();
			foreach (Collider c in colliders) if (!c.isTrigger && c.attachedRigidbody == null) ground.Add(c.bounds);
			foreach (Rigidbody r in bodies) { r.Integrate(Time.fixedDeltaTime); r.Rest(ground); }
			gInside.RemoveWhere(p => !p.Key.gameObject.activeInHierarchy || p.Key.pDestroyed || !p.Value.Live);
			foreach (Rigidbody r in bodies)
				foreach (Collider c in colliders)
				{
					if (!c.isTrigger || c.attachedRigidbody == r) continue;
					bool overlap = Overlap(r.Box, c.bounds, false);
					var pair = new KeyValuePair<Rigidbody, Collider>(r, c);
					if (overlap && gInside.Add(pair)) EngineHost.Send(r.gameObject, "OnTriggerEnter", c);
					else if (!overlap && gInside.Remove(pair)) EngineHost.Send(r.gameObject, "OnTriggerExit", c);
				}
			SendMouseUp();
		}

		// boxes touching (or, with strictY, overlapping in height)
		internal static bool Overlap(Bounds b, Bounds g, bool strictY)
		{
			bool y = strictY ? b.min.y < g.max.y && b.max.y > g.min.y : b.min.y <= g.max.y && b.max.y >= g.min.y;
			return b.min.x <= g.max.x && b.max.x >= g.min.x && b.min.z <= g.max.z && b.max.z >= g.min.z && y;
		}

		// the object under the mouse when Mouse0 went down (its body's, if it has one) gets
		// OnMouseUp when the button is released
		static void SendMouseUp()
		{
			RaycastHit hit;
			if (Input.GetMouseButtonDown(0))
				gMouseDownOn = Camera.main != null && Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit)
					? (hit.rigidbody != null ? hit.rigidbody.gameObject : hit.collider.gameObject) : null;
			if (Input.GetMouseButtonUp(0) && gMouseDownOn != null)
			{
				if (gMouseDownOn.activeInHierarchy) EngineHost.Send(gMouseDownOn, "OnMouseUp");
				gMouseDownOn = null;
			}
		}

		public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray.origin, ray.direction, out hit, float.PositiveInfinity); }
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance) { return Raycast(ray.origin, ray.direction, out hit, distance); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit) { return Raycast(origin, direction, out hit, float.PositiveInfinity); }
		/// <summary>The nearest box the ray enters within the distance, triggers included; a box
		/// the ray starts in is passed over.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance)
		{
			hit = new RaycastHit();
			Vector3 dir = direction.normalized;
			bool found = false;
			foreach (Collider c in Colliders())
			{
				RaycastHit h;
				if (c.Cast(origin, dir, distance, out h) && (!found || h.distance < hit.distance)) { hit = h; found = true; }
			}
			return found;
		}
		/// <summary>Every enabled collider whose box comes within the radius of the centre.</summary>
		public static Collider[] OverlapSphere(Vector3 center, float radius)
		{
			List<Collider> l = new List<Collider>();
			foreach (Collider c in Colliders())
			{
				Bounds b = c.bounds;
				if ((Vector3.Max(b.min, Vector3.Min(b.max, center)) - center).sqrMagnitude <= radius * radius) l.Add(c);
			}
			return l.ToArray();
		}
	}
}
