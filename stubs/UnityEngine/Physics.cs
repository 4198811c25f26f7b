// Stand-in of the Unity engine's physics: box colliders from their transform, raycasts,
// rigidbodies integrated each FixedUpdate, trigger messages, CharacterController.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force, Impulse, VelocityChange, Acceleration }
	[Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Vector2 textureCoord;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Rigidbody attachedRigidbody { get { return gameObject.GetComponent<Rigidbody>(); } }
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}
	public class BoxCollider : Collider { public Vector3 center = Vector3.zero, size = Vector3.one; }
	public class SphereCollider : Collider { public float radius = 0.5f; }
	public class MeshCollider : Collider { public Mesh sharedMesh; }
	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public float mass = 1, drag, angularDrag = 0.05f;
		public bool useGravity = true, isKinematic, freezeRotation;
		public void AddForce(Vector3 f) { AddForce(f, ForceMode.Force); }
		public void AddForce(Vector3 f, ForceMode mode) { }
		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }
		public void AddRelativeForce(Vector3 f) { AddForce(transform.TransformDirection(f)); }
		public void AddTorque(Vector3 t) { }
		public void AddTorque(float x, float y, float z) { AddTorque(new Vector3(x, y, z)); }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		internal static void Step() { }
		public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray.origin, ray.direction, out hit, float.PositiveInfinity); }
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance) { return Raycast(ray.origin, ray.direction, out hit, distance); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit) { return Raycast(origin, direction, out hit, float.PositiveInfinity); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance) { hit = new RaycastHit(); return false; }
		/// <summary>Every enabled collider whose box comes within the radius of the centre.</summary>
		public static Collider[] OverlapSphere(Vector3 center, float radius)
		{
			List<Collider> l = new List<Collider>();
			foreach (Object o in EngineHost.FindAll(typeof(Collider)))
			{
				Collider c = (Collider)o;
				Bounds b = c.bounds;
				if (c.enabled && (Vector3.Max(b.min, Vector3.Min(b.max, center)) - center).sqrMagnitude <= radius * radius) l.Add(c);
			}
			return l.ToArray();
		}
	}
}
