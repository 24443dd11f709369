// Stand-in for the Unity 4 engine's UnityEngine.Texture: only its size.
namespace UnityEngine
{
	public class Texture : Object
	{
		internal int textureWidth;
		internal int textureHeight;

		public virtual int width
		{
			get { return textureWidth; }
			set { textureWidth = value; }
		}

		public virtual int height
		{
			get { return textureHeight; }
			set { textureHeight = value; }
		}
	}
}
