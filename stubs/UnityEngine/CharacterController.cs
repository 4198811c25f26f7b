// Stand-in of the Unity engine's CharacterController: Move moves the transform.
using System;

namespace UnityEngine
{
	public class CharacterController : Collider
	{
		public CollisionFlags collisionFlags { get; private set; }
		public bool isGrounded { get { return (collisionFlags & CollisionFlags.Below) != 0; } }
		public CollisionFlags Move(Vector3 motion) { transform.position += motion; collisionFlags = CollisionFlags.None; return collisionFlags; }
	}
}
