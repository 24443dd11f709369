using UnityEngine;

/// <summary>
/// The per-level settings, saved in the level file: the terrain seed, the common mesh settings
/// with the background material, and the main part.
/// </summary>
[System.Serializable]
public class RawLevel
{
	[System.Serializable]
	public class TerrainSeed
	{
		public int seed = 1;
		public float offset = 0.0f;
		public bool randomOnStart = false;
		public int randomMinSeed = 0;
		public int randomMaxSeed = 10000;
	}

	[System.Serializable]
	public class Common
	{
		[System.Serializable]
		public class BackgroundSettings
		{
			public Material material;
			public float textureScale = 1.0f;
		}

		public int meshSegments = 10;
		public Material material;
		public float textureScale = 1.0f;
		public GameObject levelObjectsPrefab;
		public string globalLevelName = "GlobalLevel";
		public float totalTime = 60.0f;
		public TerrainSeed terrainSeed = new TerrainSeed();
		public Vector2 meshDimension = new Vector2(20.0f, 5.0f);
		public Vector2 hillStretch = new Vector2(12.0f, 6.0f);
		public Vector2 colliderDeltaPos = new Vector2(0.0f, 0.0f);
		public BackgroundSettings background = new BackgroundSettings();
	}

	[System.Serializable]
	public class MainPart
	{
		public float lengthOfHillFadeIn = 50.0f;
		public int numberOfTerrainParts = 10;
	}

	public Common common = new Common();
	public MainPart mainPart = new MainPart();
}
