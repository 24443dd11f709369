// Stand-in for the Unity 4 engine's UnityEngine.JointMotor (values held by HingeJoint only).
namespace UnityEngine
{
	public struct JointMotor
	{
	}
}
