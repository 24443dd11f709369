// Stand-in for the Unity 4 engine's UnityEngine.AudioClip: a named sound with a length (settable here;
// there is no sound data).
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		private float clipLength;

		public float length
		{
			get { return clipLength; }
			set { clipLength = value; }
		}
	}
}
