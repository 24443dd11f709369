/*
 * Holds only data with defaults, no logic: each group of settings is a small [Serializable] class,
 * so a serializer reads and writes it as one nested unit of the global level.
 */
using UnityEngine;

/// <summary>
/// The settings shared by the levels, saved in the global level file: the begin, first, last and
/// ramp parts, the background hills and the start positions.
/// </summary>
[System.Serializable]
public class GlobalLevel
{
	[System.Serializable]
	public class BeginPart
	{
		public float downValue = 0.5f;
	}

	[System.Serializable]
	public class FirstPart
	{
		public int numberOfTerrainParts = 2;
		public float lengthOfFlatBeginning = 25.0f;
		public float lengthOfUpDirection = 50.0f;
		public bool isFlat = true;
		public float upValue = 1.0f;
	}

	[System.Serializable]
	public class LastPart
	{
		public int numberOfTerrainParts = 2;
		public float downHillAngle = 15.0f;
		public float hillStretchY = 6.0f;
		public float lengthOfHillStretchFade = 50.0f;
	}

	[System.Serializable]
	public class RampPart
	{
		public float upValue = 2.0f;
		public float lengthOfUpDirection = 50.0f;
		public int numberOfTerrainParts = 1;
	}

	[System.Serializable]
	public class Background
	{
		public int meshSegments = 20;
		public float startFadeSpeed = 1.0f;
		public float endFadeSpeed = 1.0f;
		/// <summary>
		/// Uses RawLevel's own TerrainSeed type, made fresh with its defaults.
		/// </summary>
		public RawLevel.TerrainSeed terrainSeed = new RawLevel.TerrainSeed();
		public Vector2 meshDimension = new Vector2(40.0f, 10.0f);
		public Vector2 hillStretch = new Vector2(15.0f, 8.0f);
		public Vector2 posOffset = new Vector2(0.0f, 2.0f);
		public Vector2 startPosOffset = new Vector2(0.0f, -10.0f);
		public Vector2 endPosOffset = new Vector2(0.0f, -10.0f);
	}

	[System.Serializable]
	public class Other
	{
		public Vector2 flyInPosition = new Vector2(0.0f, 8.0f);
		public Vector2 groundStartPosition = new Vector2(5.0f, 2.0f);
	}

	/// <summary>
	/// Every group is created with the object, so a new GlobalLevel never has a null group and
	/// starts with the defaults above.
	/// </summary>
	public BeginPart beginPart = new BeginPart();
	public FirstPart firstPart = new FirstPart();
	public LastPart lastPart = new LastPart();
	public RampPart rampPart = new RampPart();
	public Background background = new Background();
	public Other other = new Other();
}
