using UnityEngine;

/// <summary>
/// Holds the settings of the current level (one RawLevel) and of all levels (one GlobalLevel) and
/// shows their sections; the part layout follows from the part counts.
/// </summary>
public class LevelHandler : MonoBehaviour
{
	/// <summary>
	/// Index layout: [0,firstIndex) begin parts, [firstIndex,mainIndex) first parts,
	/// [mainIndex,lastIndex) main parts, [lastIndex,rampIndex) last parts, [rampIndex,totalCount) ramp parts.
	/// </summary>
	[System.Serializable]
	public class TerrainKindIntervals
	{
		public int beginIndex;
		public int firstIndex;
		public int mainIndex;
		public int lastIndex;
		public int rampIndex;
		public int totalCount;
	}

	public RawLevel rawLevel = new RawLevel();
	public GlobalLevel globalLevel = new GlobalLevel();

	private TotalTerrain splineTerrain;
	private bool useSplineTerrainOnLevelstart = false;

	public RawLevel.Common Common { get { return rawLevel.common; } }
	public RawLevel.MainPart MainPart { get { return rawLevel.mainPart; } }
	public GlobalLevel.BeginPart BeginPart { get { return globalLevel.beginPart; } }
	public GlobalLevel.FirstPart FirstPart { get { return globalLevel.firstPart; } }
	public GlobalLevel.LastPart LastPart { get { return globalLevel.lastPart; } }
	public GlobalLevel.RampPart RampPart { get { return globalLevel.rampPart; } }
	public GlobalLevel.Background Background { get { return globalLevel.background; } }
	public GlobalLevel.Other Other { get { return globalLevel.other; } }

	public TotalTerrain SplineTerrain
	{
		get { return splineTerrain; }
		set { splineTerrain = value; }
	}

	public bool UseSplineTerrainOnLevelstart
	{
		get { return useSplineTerrainOnLevelstart; }
		set { useSplineTerrainOnLevelstart = value; }
	}

	public TerrainKindIntervals GetTerrainKindIntervals()
	{
		TerrainKindIntervals intervals = new TerrainKindIntervals();

		// Always one begin part, then the sections by their counts.
		intervals.beginIndex	= 0;
		intervals.firstIndex	= 1;
		intervals.mainIndex		= intervals.firstIndex + FirstPart.numberOfTerrainParts;
		intervals.lastIndex		= intervals.mainIndex + MainPart.numberOfTerrainParts;
		intervals.rampIndex		= intervals.lastIndex + LastPart.numberOfTerrainParts;
		intervals.totalCount	= intervals.rampIndex + RampPart.numberOfTerrainParts;

		return intervals;
	}

	public int GetIndexOfFirstPart()
	{
		return GetTerrainKindIntervals().firstIndex;
	}

	public int GetIndexOfMainPart()
	{
		return GetTerrainKindIntervals().mainIndex;
	}

	public int GetIndexOfLastPart()
	{
		return GetTerrainKindIntervals().lastIndex;
	}

	public int GetIndexOfRampPart()
	{
		return GetTerrainKindIntervals().rampIndex;
	}

	public int GetTotalNumberOfTerrainParts()
	{
		return GetTerrainKindIntervals().totalCount;
	}

	/// <summary>
	/// Keeps the settings inside what TerrainGenerator can build: the surface point indices it
	/// reads, the part it builds on, and the values it divides by.
	/// </summary>
	public void ValidateVariables()
	{
		Common.meshSegments					= Mathf.Max(Common.meshSegments, 3);
		Common.meshDimension.x				= Mathf.Max(Common.meshDimension.x, 0.1f);
		Common.meshDimension.y				= Mathf.Max(Common.meshDimension.y, 0.1f);
		Common.hillStretch.x				= Mathf.Max(Common.hillStretch.x, 0.1f);

		// Last and ramp parts continue from the part before them, which must be a main part
		// built in the same pass.
		MainPart.numberOfTerrainParts		= Mathf.Max(MainPart.numberOfTerrainParts, 1);
		MainPart.lengthOfHillFadeIn			= Mathf.Max(MainPart.lengthOfHillFadeIn, 1.0f);

		FirstPart.numberOfTerrainParts		= Mathf.Max(FirstPart.numberOfTerrainParts, 0);
		FirstPart.lengthOfFlatBeginning		= Mathf.Clamp(FirstPart.lengthOfFlatBeginning, 0.0f, 99.0f);
		FirstPart.lengthOfUpDirection		= Mathf.Max(FirstPart.lengthOfUpDirection, 1.0f);

		// The ramp divides by the length of the last section.
		LastPart.numberOfTerrainParts		= Mathf.Max(LastPart.numberOfTerrainParts, 1);
		LastPart.downHillAngle				= Mathf.Clamp(LastPart.downHillAngle, -89.0f, 89.0f);
		LastPart.lengthOfHillStretchFade	= Mathf.Max(LastPart.lengthOfHillStretchFade, 1.0f);

		RampPart.numberOfTerrainParts		= Mathf.Max(RampPart.numberOfTerrainParts, 0);
		RampPart.lengthOfUpDirection		= Mathf.Max(RampPart.lengthOfUpDirection, 1.0f);

		Background.meshSegments				= Mathf.Max(Background.meshSegments, 1);
		Background.meshDimension.x			= Mathf.Max(Background.meshDimension.x, 0.1f);
		Background.meshDimension.y			= Mathf.Max(Background.meshDimension.y, 0.1f);
		Background.hillStretch.x			= Mathf.Max(Background.hillStretch.x, 0.1f);
	}
}
