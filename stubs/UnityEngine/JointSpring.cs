// Stand-in for the Unity 4 engine's UnityEngine.JointSpring (values held by HingeJoint only).
namespace UnityEngine
{
	public struct JointSpring
	{
	}
}
