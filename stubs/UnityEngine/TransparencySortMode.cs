// Stand-in for the Unity 4 engine's UnityEngine.TransparencySortMode (only held by Camera).
namespace UnityEngine
{
	public enum TransparencySortMode
	{
		Default = 0,
		Perspective = 1,
		Orthographic = 2,
	}
}
