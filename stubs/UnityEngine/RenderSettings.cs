// Stand-in for the Unity 4 engine's UnityEngine.RenderSettings: the ambient light, only held.
namespace UnityEngine
{
	public static class RenderSettings
	{
		private static Color ambient = DefaultAmbient();

		public static Color ambientLight
		{
			get { return ambient; }
			set { ambient = value; }
		}

		private static Color DefaultAmbient()
		{
			return new Color(0.2f, 0.2f, 0.2f, 1f);
		}

		internal static void Reset()
		{
			ambient = DefaultAmbient();
		}
	}
}
