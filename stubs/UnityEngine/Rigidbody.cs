// Stand-in for the Unity 4 engine's UnityEngine.Rigidbody: a plain body that Physics.Simulate moves each
// fixed step (gravity, drag, velocity, freeze constraints); no inertia tensor, no friction.

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public float drag;
		public float angularDrag = 0.05f;
		public bool useGravity = true;
		public bool isKinematic;
		public RigidbodyConstraints constraints;
		public RigidbodyInterpolation interpolation;

		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
	}
}
