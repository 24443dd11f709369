// Stand-in for the Unity 4 engine's UnityEngine.LayerMask. The layer names are the engine's built-in layers
// plus the game project's own layers "Bags" and "FallingBags" (its tag manager is not part of the scripts).
namespace UnityEngine
{
	public struct LayerMask
	{
		private static readonly string[] layerNames = new string[]
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "",
			"Bags", "FallingBags", "", "", "", "", "", "",
			"", "", "", "", "", "", "", "",
			"", "", "", "", "", "", "", ""
		};

		// -1 for a name no layer has.
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
				return -1;
			for (int i = 0; i < layerNames.Length; i++)
				if (layerNames[i] == layerName)
					return i;
			return -1;
		}
	}
}
