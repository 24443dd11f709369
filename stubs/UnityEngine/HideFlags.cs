// Stand-in for the Unity 4 engine's UnityEngine.HideFlags (Unity's values; only held).
namespace UnityEngine
{
	[System.Flags]
	public enum HideFlags
	{
		None = 0,
		HideInInspector = 2,
		NotEditable = 8,
	}
}
