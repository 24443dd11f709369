// Stand-in for the Unity 4 engine's UnityEngine.RigidbodyInterpolation (only held: nothing is drawn).
namespace UnityEngine
{
	public enum RigidbodyInterpolation
	{
		None = 0,
		Interpolate = 1,
	}
}
