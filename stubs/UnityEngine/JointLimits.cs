// Stand-in for the Unity 4 engine's UnityEngine.JointLimits (values held by HingeJoint only).
namespace UnityEngine
{
	public struct JointLimits
	{
	}
}
