// Stand-in for the Unity 4 engine's UnityEngine.Material, without shaders: a name, color, main texture
// with its scale and offset, and the render queue, only held.
namespace UnityEngine
{
	public class Material : Object
	{
		private Color materialColor = new Color(1f, 1f, 1f, 1f);
		private Texture texture;
		private Vector2 textureScale = new Vector2(1f, 1f);
		private Vector2 textureOffset = new Vector2(0f, 0f);
		private int queue = 2000;

		// Unity takes shader source here; the stand-in takes the material's name.
		public Material(string contents)
		{
			name = contents;
		}

		public Material(Material source)
		{
			name = source.name;
			materialColor = source.materialColor;
			texture = source.texture;
			textureScale = source.textureScale;
			textureOffset = source.textureOffset;
			queue = source.queue;
		}

		public Color color
		{
			get { return materialColor; }
			set { materialColor = value; }
		}

		public Texture mainTexture
		{
			get { return texture; }
			set { texture = value; }
		}

		public int renderQueue
		{
			get { return queue; }
			set { queue = value; }
		}
	}
}
