// Stand-in for the Unity 4 engine's UnityEngine.TransparencySortMode (only held by Camera).
namespace UnityEngine
{
	public enum TransparencySortMode
	{
		Default = 0,
		Orthographic = 2,
	}
}
