// Stand-in for the Unity 4 engine's UnityEngine.WrapMode (Unity's values): Default stops a clip
// at its end, Loop and PingPong repeat it, ClampForever holds it at its end, still playing.
namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8,
	}
}
