// Stand-in for the Unity 4 engine's UnityEngine.RuntimePlatform (Unity's values).
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		WindowsPlayer = 2,
		IPhonePlayer = 8,
		Android = 11,
	}
}
