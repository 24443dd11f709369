// Stand-in for the Unity 4 engine's UnityEngine.HingeJoint (Joint members put here). The joint values are
// only held; the stand-in physics keeps the jointed body at its offset from connectedBody (or in place
// without one) instead of swinging it.
using System;

namespace UnityEngine
{
	public class HingeJoint : Component
	{
		public Rigidbody connectedBody { get; set; }
		public Vector3 anchor { get; set; }
		public Vector3 axis { get; set; } = Vector3.right;
		public bool useSpring { get; set; }
		public JointSpring spring { get; set; }
		public bool useMotor { get; set; }
		public JointMotor motor { get; set; }
		public bool useLimits { get; set; }
		public JointLimits limits { get; set; }
		public float breakForce { get; set; } = float.PositiveInfinity;
		public float breakTorque { get; set; } = float.PositiveInfinity;

		// The held pose relative to connectedBody, and where the physics last put the body.
		[NonSerialized] internal bool hasOffset;
		[NonSerialized] internal Rigidbody offsetBody;
		[NonSerialized] internal Vector3 offsetPosition;
		[NonSerialized] internal Quaternion offsetRotation;
		[NonSerialized] internal Vector3 lastPosition;
		[NonSerialized] internal Quaternion lastRotation;
	}
}
