// Stand-in for the Unity 4 engine's UnityEngine.WaitForSeconds: a coroutine waits that much game time.
namespace UnityEngine
{
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}
}
