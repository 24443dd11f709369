// Stand-in for the Unity 4 engine's UnityEngine.Texture2D: a blank texture of a size (no pixels).
namespace UnityEngine
{
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			textureWidth = width;
			textureHeight = height;
		}
	}
}
