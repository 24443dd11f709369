// Stand-in for the Unity 4 engine's UnityEngine.YieldInstruction: base of what a coroutine may yield.
namespace UnityEngine
{
	public class YieldInstruction
	{
	}
}
