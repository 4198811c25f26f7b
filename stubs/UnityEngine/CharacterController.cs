// Stand-in of the Unity engine's CharacterController: Move moves the transform.
namespace UnityEngine
{
	public class CharacterController : Collider
	{
		public CollisionFlags collisionFlags { get; private set; }
		public CollisionFlags Move(Vector3 motion) { transform.position += motion; collisionFlags = CollisionFlags.None; return collisionFlags; }
	}
}
