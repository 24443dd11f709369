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

		private int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask m = new LayerMask();
			m.m_Mask = intVal;
			return m;
		}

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

		public static string LayerToName(int layer)
		{
			if (layer < 0 || layer >= layerNames.Length)
				return "";
			return layerNames[layer];
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string name in layerNames)
			{
				int layer = NameToLayer(name);
				if (layer != -1)
					mask |= 1 << layer;
			}
			return mask;
		}
	}
}
