// Stand-in for the Unity 4 engine's UnityEngine.JointLimits (values held by HingeJoint only).
namespace UnityEngine
{
	public struct JointLimits
	{
		public float min;
		public float minBounce;
		public float max;
		public float maxBounce;
	}
}
