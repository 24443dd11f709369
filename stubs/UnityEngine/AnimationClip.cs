// Stand-in for the Unity 4 engine's UnityEngine.AnimationClip: a named clip with a length (settable
// here, since the scene's art is blank placeholders).
namespace UnityEngine
{
	public class AnimationClip : Object
	{
		private float clipLength;

		public float length
		{
			get { return clipLength; }
			set { clipLength = value; }
		}
	}
}
