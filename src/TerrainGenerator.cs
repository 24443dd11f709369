/*
 * Builds a 2D terrain as a row of parts whose surface heights come from seeded Perlin noise, bent
 * into different shapes for each part kind, and turns each part's surface points into a render
 * strip and a collider strip. GenerateTerrain seeds the shared noise, then fills main, last and
 * ramp parts left to right, where last and ramp parts read their left neighbour. It then fills
 * first and begin parts right to left, where they read their right neighbour, so the forward loop
 * must run first. Surface points and meshes are in part-local coordinates and
 * terrainInfo.startPosition places them. Background parts use a second noise generator seeded only
 * by InitBackgroundPerlinNoise, which GenerateBackgroundTerrain does not call.
 */
using UnityEngine;
using System.Collections.Generic;

public class TerrainGenerator : MonoBehaviour
{
    public PhysicMaterial	terrainPhysicMaterial;
    public LevelHandler		levelHandler;
    /// <summary>
    /// Collider strips span z from -meshColliderDepth up to 0.
    /// </summary>
    public float			meshColliderDepth		= 2.0f;
    
    /// <summary>
    /// Noise for the playable parts; GetFirstPartHillInfos, GetFirstPartInfos and GetLastPartInfos
    /// change its min and max per point and put them back before returning.
    /// </summary>
    PerlinNoise             perlinNoise				= new PerlinNoise();
    PerlinNoise             backgroundPerlinNoise	= new PerlinNoise();
    
	/// <summary>
	/// Generates the background terrain.
	/// Currently it is made of 3 even terrain parts.
	/// </summary>
	/// <returns>The background terrain.</returns>
	/// <param name="fromTerrainPartIndex">From terrain part index.</param>
	public TerrainBackground GenerateBackgroundTerrain(int fromTerrainPartIndex)
	{
		// Without settings nothing can be built: Debug.Break pauses editor play mode and null is
		// returned, so callers must handle a null result.
		if (levelHandler == null)
		{
			Debug.LogError("TerrainGenerator.GenerateBackgroundTerrain(): terrainLevel is not assigned.");
			Debug.Break();
			return null;
		}

		levelHandler.ValidateVariables();

		TerrainBackground terrainBackground = new TerrainBackground();

		TerrainPart[] terrainParts = new TerrainPart[3];
		for(int i = 0; i < terrainParts.Length; i++)
		{
			TerrainPart terrainPart = new TerrainPart();

			// Position and noise sample depend only on this absolute index, so a call starting at
			// n continues seamlessly from a call whose last part was n-1, given the same seed.
			terrainPart.terrainInfo.terrainPartIndex = fromTerrainPartIndex + i;

			GetBackgroundPartInfos(ref terrainPart, terrainPart.terrainInfo.terrainPartIndex);
			// Background parts get a render mesh only and no collider.
			GetTerrainMesh(ref terrainPart, true);

			terrainParts[i] = terrainPart;
		}

		terrainBackground.terrainParts = terrainParts;

		return terrainBackground;
	}

    public TotalTerrain GenerateTerrain()
    {
        if (levelHandler == null)
        {
            Debug.LogError("TerrainGenerator.GetTerrainPart(): terrainLevel is not assigned.");
            Debug.Break();
            return null;
        }

		levelHandler.ValidateVariables();
		InitPerlinNoise();

        TotalTerrain totalTerrain = new TotalTerrain();
        
        // The intervals split part indices into begin, first, main, last and ramp ranges, in that
        // order along x.
        LevelHandler.TerrainKindIntervals terrainKindIntervals = levelHandler.GetTerrainKindIntervals();
        TerrainPart[] terrainParts = new TerrainPart[terrainKindIntervals.totalCount];

        //Generate Main, Last and Ramp Part
        for (int i = terrainKindIntervals.mainIndex; i < terrainKindIntervals.totalCount; i++)
        {
            // Last and ramp parts read terrainParts[i - 1], which this ascending loop has already
            // filled; the first last part reads the final main part.
            TerrainPart terrainPart = new TerrainPart();

            terrainPart.terrainInfo.terrainPartIndex = i;

            if (i >= terrainKindIntervals.mainIndex && i < terrainKindIntervals.lastIndex)
            {
                GetMainPartInfos(ref terrainPart, i);
            }
            else if (i >= terrainKindIntervals.lastIndex && i < terrainKindIntervals.rampIndex)
            {
                GetLastPartInfos(ref terrainParts, ref terrainPart, i);
            }
            else if (i >= terrainKindIntervals.rampIndex)
            {
                GetRampPartInfos(ref terrainParts, ref terrainPart, i);
            }

            // Surface points must exist before either mesh is built, since both meshes are made
            // from them.
            GetTerrainMesh(ref terrainPart);
            GetColliderMesh(ref terrainPart);

            terrainParts[i] = terrainPart;
        }

        //Generate First and Begin Part
        for (int i = terrainKindIntervals.mainIndex - 1; i >= 0; i--)
        {
            // Descending order is required because begin and hill-first parts read terrainParts[i
            // + 1], which is either a main part from the first loop or a part this loop just
            // built.
            TerrainPart terrainPart = new TerrainPart();

            terrainPart.terrainInfo.terrainPartIndex = i;

            // With the begin range starting at 0, indices below firstIndex get the falling begin
            // curve and the rest of the range up to mainIndex gets a first part, flat or hill.
            if (i < terrainKindIntervals.firstIndex)
            {
                GetBeginPartInfos(ref terrainParts, ref terrainPart, i);
            }
            else if (i < terrainKindIntervals.mainIndex)
            {
                if (levelHandler.FirstPart.isFlat)
                {
                    GetFirstPartInfos(ref terrainPart, i);
                }
                else
                {
                    GetFirstPartHillInfos(ref terrainParts, ref terrainPart, i);
                }
            }
            
            GetTerrainMesh(ref terrainPart);
            GetColliderMesh(ref terrainPart);
            
            // The shift happens after the meshes are built; as meshes are part-local, moving
            // startPosition moves the whole part. It matches the dim.x shift GetMainPartInfos
            // applies in flat mode and the flatOffset used in noise sampling, so the pieces line
            // up in world x. Index 0 is not shifted.
            if (i >= 1)
            {
	            if (levelHandler.FirstPart.isFlat)
	            {
	            	terrainPart.terrainInfo.startPosition.x -= levelHandler.Common.meshDimension.x;
	            }
            }


            terrainParts[i] = terrainPart;
        }

        totalTerrain.terrainParts     = terrainParts;
        totalTerrain.kindIntervals    = terrainKindIntervals;
        totalTerrain.isFlatBeginning  = levelHandler.FirstPart.isFlat;
        
        return totalTerrain;
    }
    
	public void InitPerlinNoise()
	{
		// The drawn seed is written back into the shared settings, so it replaces the configured
		// seed for every later call.
		if (levelHandler.Common.terrainSeed.randomOnStart)
		{
			levelHandler.Common.terrainSeed.seed = Random.Range(levelHandler.Common.terrainSeed.randomMinSeed, levelHandler.Common.terrainSeed.randomMaxSeed);
		}

		perlinNoise.seed	= levelHandler.Common.terrainSeed.seed;
		// The range is centred on zero with a total span of hillStretch.y, e.g. 10 gives -5 to 5.
		perlinNoise.max		= levelHandler.Common.hillStretch.y * 0.5f;
		perlinNoise.min		= -levelHandler.Common.hillStretch.y * 0.5f;
	}

	public void InitBackgroundPerlinNoise()
	{
		// Must be called before GenerateBackgroundTerrain, which reads backgroundPerlinNoise as it
		// is.
		if (levelHandler.Background.terrainSeed.randomOnStart)
		{
			levelHandler.Background.terrainSeed.seed = Random.Range(levelHandler.Background.terrainSeed.randomMinSeed, levelHandler.Background.terrainSeed.randomMaxSeed);
		}   

		backgroundPerlinNoise.seed	= levelHandler.Background.terrainSeed.seed;
		backgroundPerlinNoise.max	= levelHandler.Background.hillStretch.y * 0.5f;
		backgroundPerlinNoise.min	= -levelHandler.Background.hillStretch.y * 0.5f;
	}

    /// <summary>
    /// Joins every part's collider columns into one strip in world space and stores it on
    /// totalTerrain.
    /// </summary>
    public void GetTotalColliderMesh(ref TotalTerrain totalTerrain)
    {
    	MeshInfo totalColliderMesh = new MeshInfo();

    	List<Vector3> totalVertices	= new List<Vector3>();
    	List<int> totalTriangles	= new List<int>();

        for (int i = 0; i < totalTerrain.terrainParts.Length; i++)
        {
            // As a side effect each part's colliderMesh is replaced by this returned MeshInfo,
            // which has no Mesh because buildMesh is false.
            MeshInfo colliderMesh = GetColliderMesh(ref totalTerrain.terrainParts[i], false);

            // Parts after the first skip their first column (two vertices), as it sits at the same
            // world x as the previous part's last column.
            for (int v = (i == 0) ? 0 : 2; v < colliderMesh.vertices.Length; v++)
            {
            	// Adding startPosition turns part-local vertices into a shared coordinate space.
            	totalVertices.Add(totalTerrain.terrainParts[i].terrainInfo.startPosition + colliderMesh.vertices[v]);
            }
        }

        // Each step joins column i/2 to the next with two triangles; e.g. 6 vertices give i = 0
        // and 2, so two quads, and the loop stops before the final column has no successor.
        for (int i = 0; i < totalVertices.Count - 3; i+=2)
        {
        	totalTriangles.Add(i);
        	totalTriangles.Add(i + 1);
        	totalTriangles.Add(i + 2);
        	totalTriangles.Add(i + 2);
        	totalTriangles.Add(i + 1);
        	totalTriangles.Add(i + 3);
        }

        totalColliderMesh.mesh			= new Mesh();
        // Only vertices and triangles are set; no normals or UVs are given to this mesh.
        totalColliderMesh.mesh.vertices	= totalColliderMesh.vertices	= totalVertices.ToArray();
        totalColliderMesh.mesh.triangles= totalColliderMesh.triangles	= totalTriangles.ToArray();

        totalTerrain.totalColliderMesh	= totalColliderMesh;
    }
    
    /// <summary>
    /// Builds a vertical wall strip along the surface: one column of two vertices per surface
    /// point, leaving out the first and last guard points.
    /// </summary>
    public MeshInfo GetColliderMesh(ref TerrainPart terrainPart, bool buildMesh = true)
    {
    	List<Surfacepoint> surfacepoints = terrainPart.terrainInfo.surfacepoints;
    	
    	MeshInfo colliderMesh	= new MeshInfo();
    	// With meshSegments 10 a part has 13 surface points, giving 11 columns, 22 vertices and
    	// (22 - 2) * 3 = 60 triangle indices, i.e. 10 quads.
    	colliderMesh.vertices	= new Vector3[(surfacepoints.Count - 2) * 2];
		colliderMesh.triangles	= new int[((colliderMesh.vertices.Length - 2) * 3)];
		

		int	surfacePointIndex	= 1;
		int	vertexIndex			= 0;

		while (surfacePointIndex < surfacepoints.Count - 1)
		{
			// Even vertices sit at the back (z = -meshColliderDepth) and odd ones at z 0, both
			// shifted by colliderDeltaPos.
			colliderMesh.vertices[vertexIndex]		= new Vector3(surfacepoints[surfacePointIndex].point.x + levelHandler.Common.colliderDeltaPos.x, surfacepoints[surfacePointIndex].point.y + levelHandler.Common.colliderDeltaPos.y, -meshColliderDepth);
			colliderMesh.vertices[vertexIndex + 1]	= new Vector3(surfacepoints[surfacePointIndex].point.x + levelHandler.Common.colliderDeltaPos.x, surfacepoints[surfacePointIndex].point.y + levelHandler.Common.colliderDeltaPos.y, 0);
			
			surfacePointIndex++;
			vertexIndex += 2;
		}

		int	vertexIndex2	= 2;
		int	triangleIndex	= 0;

		while (vertexIndex2 < colliderMesh.vertices.Length)
		{
			// Two triangles per quad between the column ending at vertexIndex2 - 1 and the column
			// starting at vertexIndex2; the winding matches the one used in GetTotalColliderMesh.
			colliderMesh.triangles[triangleIndex]		= vertexIndex2 - 2;
		    colliderMesh.triangles[triangleIndex + 1]	= vertexIndex2 - 1;
		    colliderMesh.triangles[triangleIndex + 2]	= vertexIndex2;
		    colliderMesh.triangles[triangleIndex + 3]	= vertexIndex2 - 1;
		    colliderMesh.triangles[triangleIndex + 4]	= vertexIndex2 + 1;
		    colliderMesh.triangles[triangleIndex + 5]	= vertexIndex2;

		    vertexIndex2	+= 2;
		    triangleIndex	+= 6;
		}

		// GetTotalColliderMesh passes false because it only needs the arrays, not a Mesh per part.
		if (buildMesh)
		{
	    	colliderMesh.mesh			= new Mesh();
	    	colliderMesh.mesh.vertices	= colliderMesh.vertices;
	    	colliderMesh.mesh.triangles	= colliderMesh.triangles;
	    }

	    terrainPart.colliderMesh = colliderMesh;
	    
	    return colliderMesh;
    }
     
    
    /// <summary>
    /// Builds the visible strip: a top vertex on the surface and a bottom vertex one mesh height
    /// below for each column, with UVs, normals and, on non-mobile devices, tangents.
    /// </summary>
    public void GetTerrainMesh(ref TerrainPart terrainPart, bool isBackground = false)
    {
    	List<Surfacepoint>	surfacepoints	= terrainPart.terrainInfo.surfacepoints;

    	MeshInfo			meshInfo		= new MeshInfo();
    	// Fixed normal for bottom vertices on mobile, tilted from facing the camera towards up.
    	Vector3				bottomNormal	= (-Vector3.forward + Vector3.up * 0.66f).normalized;

    	bool				isMobileDevice	= Global.IsMobileDevice();

    	// Falls back to 1x1 when no texture is set, so the ratio becomes 1.
    	Vector2				textureSize		= GetTextureDimension();
    	float				textureRatioX	= textureSize.x / textureSize.y;
    	float				segmentCount	= isBackground ? levelHandler.Background.meshSegments : levelHandler.Common.meshSegments;
    	// uvDeltaX spreads one texture width times the aspect ratio over the segment count.
    	float				uvDeltaX		= textureRatioX / segmentCount;

    	float				textureScale	= (isBackground) ? levelHandler.Common.background.textureScale : levelHandler.Common.textureScale;
    	// Dividing by width/height keeps texels square; e.g. scale 1, dimension 100x25 gives a v
    	// extent of 0.25.
    	float				textureExtentV	= textureScale / ((isBackground ? levelHandler.Background.meshDimension.x / levelHandler.Background.meshDimension.y : levelHandler.Common.meshDimension.x / levelHandler.Common.meshDimension.y));
    	Vector2				meshSize		= isBackground ? levelHandler.Background.meshDimension : levelHandler.Common.meshDimension;
    	
		// Foreground parts use every second surface point, halving vertex count; background parts
		// use all of them.
		int					divider			= (isBackground) ? 1 : 2;

		// E.g. 13 foreground points give (13 - 3) / 2 + 1 = 6 columns, taken from list indices 1,
		// 3, 5, 7, 9 and 11.
		int					meshCount		= (surfacepoints.Count - 3) / divider + 1;

		meshInfo.vertices					= new Vector3[meshCount * 2];
		meshInfo.triangles					= new int[(meshCount - 1) * 2 * 3];
		meshInfo.normals					= new Vector3[meshInfo.vertices.Length];
		meshInfo.uvs						= new Vector2[meshInfo.vertices.Length];
		// Tangents are left null on mobile and never set on the Mesh there.
		meshInfo.tangents					= isMobileDevice ? null : new Vector4[meshInfo.vertices.Length];
		
		int	surfacePointIndex	= 1;
		int	vertexIndex			= 0;
		// Starts at -6 so that the first write, made when the second column is reached, lands at
		// index 0.
		int	triangleIndex		= -6;

		while (surfacePointIndex < surfacepoints.Count - 1)
		{
			// The bottom vertex drops by meshSize.y straight down, so the strip has constant
			// height below the surface.
			meshInfo.vertices[vertexIndex]		= new Vector3(surfacepoints[surfacePointIndex].point.x, surfacepoints[surfacePointIndex].point.y, 0.0f);
			meshInfo.vertices[vertexIndex + 1]	= new Vector3(surfacepoints[surfacePointIndex].point.x, surfacepoints[surfacePointIndex].point.y - meshSize.y, 0.0f);

			// The first column has no previous column to join, so triangles begin with the second.
			if (vertexIndex >= 2)
			{
				meshInfo.triangles[triangleIndex]		= vertexIndex - 1;
				meshInfo.triangles[triangleIndex + 1]	= vertexIndex - 2;
				meshInfo.triangles[triangleIndex + 2]	= vertexIndex;

				meshInfo.triangles[triangleIndex + 3]	= vertexIndex - 1;
				meshInfo.triangles[triangleIndex + 4]	= vertexIndex;
				meshInfo.triangles[triangleIndex + 5]	= vertexIndex + 1;
			}

			// u grows with the list index, so it starts one step in at the first drawn column and
			// restarts for every part.
			float u	= uvDeltaX * surfacePointIndex * textureScale;

			meshInfo.uvs[vertexIndex]		= new Vector2(u, 0);
			// v is 0 on the surface and -textureExtentV on the bottom edge, one mesh height below.
			meshInfo.uvs[vertexIndex + 1]	= new Vector2(u, -textureExtentV);

			// Neighbours on both sides give a central-difference slope, which is why each list
			// carries a guard point beyond each edge; with divider 2 these are still the immediate
			// neighbours.
			Vector3 prevV			= new Vector3(surfacepoints[surfacePointIndex - 1].point.x, surfacepoints[surfacePointIndex - 1].point.y, 0.0f);
			Vector3 nextV			= new Vector3(surfacepoints[surfacePointIndex + 1].point.x, surfacepoints[surfacePointIndex + 1].point.y, 0.0f);
			Vector3 tangentVector	= Vector3.Normalize(nextV - prevV);

			if (isMobileDevice)
			{
				// Crossing the slope with -forward gives the in-plane perpendicular; a flat slope
				// (1,0,0) yields (0,1,0), up.
				Vector3 slopeNormal		= Vector3.Cross(tangentVector, -Vector3.forward).normalized;

				// The top normal is blended 60% towards the camera so slopes are shaded only
				// partly.
				meshInfo.normals[vertexIndex]		= Vector3.Lerp(slopeNormal, -Vector3.forward, 0.6f).normalized;
				meshInfo.normals[vertexIndex + 1]	= bottomNormal;
			}
			else
			{
				// The w value -1 gives the bitangent sign for normal-mapped shading; normals here
				// simply face the camera.
				meshInfo.tangents[vertexIndex]		= new Vector4(tangentVector.x, tangentVector.y, tangentVector.z, -1.0f);
				meshInfo.tangents[vertexIndex + 1]	= new Vector4(tangentVector.x, tangentVector.y, tangentVector.z, -1.0f);
				
				meshInfo.normals[vertexIndex]		= -Vector3.forward;					
				meshInfo.normals[vertexIndex + 1]	= -Vector3.forward;
			}
			
			surfacePointIndex	+= divider;
			vertexIndex			+= 2;
			triangleIndex		+= 6;
		}

    	meshInfo.mesh						= new Mesh();

    	// Marks the mesh as one expected to be updated often.
    	meshInfo.mesh.MarkDynamic();
  
    	meshInfo.mesh.vertices				= meshInfo.vertices;
    	meshInfo.mesh.triangles				= meshInfo.triangles;
    	meshInfo.mesh.normals				= meshInfo.normals;
    	meshInfo.mesh.uv					= meshInfo.uvs;
    	
    	if (isMobileDevice == false)
    	{
    		meshInfo.mesh.tangents			= meshInfo.tangents;
    	}

    	terrainPart.mesh					= meshInfo;
    }
    
	/// <summary>
	/// Background parts are plain noise: meshSegments + 3 points from one step before x 0 to one
	/// step past the part width.
	/// </summary>
	void GetBackgroundPartInfos(ref TerrainPart destTerrainPart, int terrainPartIndex)
	{
		List<Surfacepoint> surfacepoints	= new List<Surfacepoint>();

		// Parts are laid end to end, e.g. width 100 puts part 3 at x 300.
		float deltaPos						= levelHandler.Background.meshDimension.x * terrainPartIndex;

		for (int meshSegmentIndex = -1; meshSegmentIndex <= levelHandler.Background.meshSegments + 1; meshSegmentIndex++)
		{
			Surfacepoint surfacepoint		= new Surfacepoint();

			//X (Distance)
			float x							= (levelHandler.Background.meshDimension.x / levelHandler.Background.meshSegments) * meshSegmentIndex;
			
			//Y (Height) by PerlinNoise
			float y							= backgroundPerlinNoise.Generate((deltaPos + x) / levelHandler.Background.hillStretch.x + levelHandler.Background.terrainSeed.offset);

			//Assign the surface point
			surfacepoint.point.x			= x;
			surfacepoint.point.y			= y;
			surfacepoint.zeroHeight			= 0.0f;

			surfacepoints.Add(surfacepoint);
		}

		destTerrainPart.terrainInfo.startPosition	= new Vector3(deltaPos, 0.0f, 0.0f);
		// The second-last point is the right edge at meshDimension.x; the last one is only a guard
		// point.
		destTerrainPart.terrainInfo.terrainWidth	= surfacepoints[surfacepoints.Count - 2].point.x;
		destTerrainPart.terrainInfo.endPosition		= new Vector3(destTerrainPart.terrainInfo.startPosition.x + destTerrainPart.terrainInfo.terrainWidth, 0.0f, 0.0f);
		destTerrainPart.terrainInfo.surfacepoints	= surfacepoints;
	}

    /// <summary>
    /// Builds a falling parabola left of the first part: meshSegments + 2 points, generated
    /// rightward from x +dx to -(meshDimension.x) and then reversed.
    /// </summary>
    void GetBeginPartInfos(ref TerrainPart[] totalTerrain, ref TerrainPart destTerrainPart, int terrainPartIndex)
    {
		List<Surfacepoint> surfacepoints	= new List<Surfacepoint>();

		// Height falls as downValue/meshSegments times the step number squared; e.g. downValue 2
		// and 10 segments give 0.2 * 100 = -20 at the far left.
		float startHeight					= levelHandler.BeginPart.downValue / levelHandler.Common.meshSegments;
    	float meshDeltaX					= levelHandler.Common.meshDimension.x / levelHandler.Common.meshSegments;

		for (int meshSegmentIndex = -1; meshSegmentIndex <= levelHandler.Common.meshSegments; ++meshSegmentIndex)
		{
			Surfacepoint surfacepoint		= new Surfacepoint();

			//X (Distance)
			float x							= -(meshDeltaX * meshSegmentIndex);
			
			//Y (Height) - Mob Movement Style
			float y							= -(startHeight * meshSegmentIndex * meshSegmentIndex);

			//Assign the surface point
			surfacepoint.point.x			= x;
			surfacepoint.point.y			= y;
			// zeroHeight equals the curve height here, so the curve itself is the baseline.
			surfacepoint.zeroHeight			= surfacepoint.point.y;

			surfacepoints.Add(surfacepoint);
		}

		// Reversal puts points in ascending x, which the mesh builders expect.
		Global.InvertList<Surfacepoint>(surfacepoints);

		//Read the first height of next terrainPart and set it for this terrainPart
		destTerrainPart.terrainInfo.startPosition	= new Vector3(0.0f, totalTerrain[terrainPartIndex + 1].terrainInfo.surfacepoints[1].point.y, 0.0f);
		// After the reversal the second-last point is the one made for step 0, at x 0 with
		// zeroHeight 0, so the width and local end both come out at zero; the start y is the right
		// neighbour's height at its left edge.
		destTerrainPart.terrainInfo.terrainWidth	= -surfacepoints[surfacepoints.Count - 2].point.x;
		destTerrainPart.terrainInfo.endPosition		= new Vector3(surfacepoints[surfacepoints.Count - 2].point.x, surfacepoints[surfacepoints.Count - 2].zeroHeight, 0.0f);
		destTerrainPart.terrainInfo.surfacepoints	= surfacepoints;		
    }
    
    //Only way to realize a hill.
    void GetFirstPartHillInfos(ref TerrainPart[] totalTerrain, ref TerrainPart destTerrainPart, int terrainPartIndex)
    {    	  	
    	// The fades below overwrite the shared noise range, so the original values are kept for
    	// restoring.
    	float oldPerlinMin							= perlinNoise.min;
    	float oldPerlinMax							= perlinNoise.max;

		List<Surfacepoint> surfacepoints			= new List<Surfacepoint>();
		
		// Offset of this part from the first first-part index.
		int linearTerrainIndex						= (levelHandler.GetIndexOfFirstPart() - terrainPartIndex) * -1;

		float deltaPos								= levelHandler.Common.meshDimension.x * terrainPartIndex;

		// Baseline heights at the right neighbour's guard point and left edge give the slope
		// carried across the seam.
		float prevTerrainPartYPos0					= totalTerrain[terrainPartIndex + 1].terrainInfo.surfacepoints[0].zeroHeight;
		float prevTerrainPartYPos1					= totalTerrain[terrainPartIndex + 1].terrainInfo.surfacepoints[1].zeroHeight;
		float yPosDelta								= prevTerrainPartYPos0 - prevTerrainPartYPos1;		
		
		float currentTerrainPartPrevYPos1			= totalTerrain[terrainPartIndex + 1].terrainInfo.surfacepoints[1].zeroHeight;
		
		// Negated, so each leftward step lowers the per-step height change by
		// upValue/meshSegments.
		float downMeshSegmentHeight					= (levelHandler.FirstPart.upValue / levelHandler.Common.meshSegments) * -1;
		float xDelta								= levelHandler.Common.meshDimension.x / levelHandler.Common.meshSegments;
		
		float totalFunctionalLength					= levelHandler.Common.meshDimension.x * levelHandler.FirstPart.numberOfTerrainParts;
		
		// x is this part's right edge measured from the main part's start, moved back one mesh
		// width for each first part still to its right.
		float x										= totalTerrain[levelHandler.GetIndexOfMainPart()].terrainInfo.startPosition.x - ((levelHandler.FirstPart.numberOfTerrainParts - linearTerrainIndex - 1) * levelHandler.Common.meshDimension.x);

		//Up
		float hillDirYPos							= yPosDelta;
		// Starting at -yPosDelta makes step 0 land at height 0, so this part's right edge meets
		// the neighbour's left edge at its baseline.
		float currentHillDirYPos					= -yPosDelta;

		// Points are produced from right to left, because the slope is known only at the right
		// seam.
		for (int meshSegmentIndex = -1; meshSegmentIndex <= levelHandler.Common.meshSegments + 1; ++meshSegmentIndex)
		{
			Surfacepoint surfacepoint	= new Surfacepoint();

			//X (Distance)
			float xPos					= x - (xDelta * meshSegmentIndex);

			// Distance of this point from the far end of the functional length, used for the fade.
			float xPosFromRightSide		= (xPos - totalFunctionalLength) * -1;
			
			// Both ratios are fractions of totalFunctionalLength divided by a percentage; e.g.
			// xPos 75, length 300, lengthOfUpDirection 50 gives (75 / 300) / 0.5 = 0.5. Both are
			// clamped to 0..1.
			float lengthDeltaUp			= (xPos / totalFunctionalLength) / (levelHandler.FirstPart.lengthOfUpDirection / 100);
			float lengthDeltaFadeIn		= (xPosFromRightSide / totalFunctionalLength) / (levelHandler.MainPart.lengthOfHillFadeIn / 100);

			if (lengthDeltaUp < 0)
			{
				lengthDeltaUp	= 0;
			}
			else if (lengthDeltaUp > 1)
			{
				lengthDeltaUp	= 1;
			}

			if (lengthDeltaFadeIn < 0)
			{
				lengthDeltaFadeIn	= 0;
			}
			else if (lengthDeltaFadeIn > 1)
			{
				lengthDeltaFadeIn	= 1;
			}

			float yPos					= 0;
			// The guard point reuses the starting offset; later points take the slope before it is
			// changed.
			if (meshSegmentIndex < 0)
			{
				yPos	= currentHillDirYPos;
			}
			else
			{
				yPos					= currentHillDirYPos + hillDirYPos;
				currentHillDirYPos		+= hillDirYPos;
				
	            // The slope keeps changing one way until lengthDeltaUp reaches 1, then the other
	            // way, forming the hill.
	            if (lengthDeltaUp < 1)
	            {
					hillDirYPos	+= downMeshSegmentHeight;
				}
				else
				{
					hillDirYPos	-= downMeshSegmentHeight;
				}
			}

			
			// Noise amplitude eases from full to zero as lengthDeltaFadeIn goes from 0 to 1.
			perlinNoise.min	= Mathf.SmoothStep(oldPerlinMin, 0.0f, lengthDeltaFadeIn);
			perlinNoise.max	= Mathf.SmoothStep(oldPerlinMax, 0.0f, lengthDeltaFadeIn);

			// Local x runs from meshDimension.x + step down to -step, mirroring the main parts'
			// sample positions after the reversal.
			float tempXPos						= (levelHandler.Common.meshDimension.x - (xDelta * meshSegmentIndex));
			float yPosByPerlin					= perlinNoise.Generate((deltaPos + tempXPos) / levelHandler.Common.hillStretch.x + levelHandler.Common.terrainSeed.offset);

			//Assign the surface point
			surfacepoint.point.x	= tempXPos;
			// The neighbour's left-edge baseline shifts the curve so it joins it; noise is then
			// added on top.
			surfacepoint.zeroHeight	= yPos + currentTerrainPartPrevYPos1;
			surfacepoint.point.y	= surfacepoint.zeroHeight + yPosByPerlin;
			
			surfacepoints.Add(surfacepoint);
		}
		
		// Restoring here keeps later parts from inheriting the last faded range.
		perlinNoise.max	= oldPerlinMax;
		perlinNoise.min	= oldPerlinMin;

		Global.InvertList<Surfacepoint>(surfacepoints);

		destTerrainPart.terrainInfo.terrainWidth		= levelHandler.Common.meshDimension.x;
		destTerrainPart.terrainInfo.startPosition		= new Vector3(terrainPartIndex * levelHandler.Common.meshDimension.x, 0.0f, 0.0f);
		// After the reversal the second-last point is the right edge, so endPosition.y is the
		// neighbour's left-edge baseline.
		destTerrainPart.terrainInfo.endPosition			= destTerrainPart.terrainInfo.startPosition + new Vector3(surfacepoints[surfacepoints.Count - 2].point.x, surfacepoints[surfacepoints.Count - 2].zeroHeight, 0.0f);
		destTerrainPart.terrainInfo.surfacepoints		= surfacepoints;
    }

    /// <summary>
    /// Flat first parts: noise starts at zero amplitude over the flat stretch and eases to full
    /// across the rest of the first section.
    /// </summary>
    void GetFirstPartInfos(ref TerrainPart destTerrainPart, int terrainPartIndex)
    {
    	float oldPerlinMin							= perlinNoise.min;
    	float oldPerlinMax							= perlinNoise.max;

		List<Surfacepoint> surfacepoints			= new List<Surfacepoint>();

		// Offset of this part from the first first-part index.
		int linearTerrainIndex						= (levelHandler.GetIndexOfFirstPart() - terrainPartIndex) * -1;

		float deltaPos								= levelHandler.Common.meshDimension.x * terrainPartIndex;

		float totalFunctionalLength					= levelHandler.FirstPart.numberOfTerrainParts * levelHandler.Common.meshDimension.x;
		// lengthOfFlatBeginning is a percentage; e.g. 3 parts of width 100 and 20% give 60.
		float lengthOfFlatBeginning					= (totalFunctionalLength) / 100 * levelHandler.FirstPart.lengthOfFlatBeginning;

		for (int meshSegmentIndex = -1; meshSegmentIndex <= levelHandler.Common.meshSegments + 1; ++meshSegmentIndex)
		{
			Surfacepoint surfacepoint	= new Surfacepoint();

			//X (Distance)
			float x						= (levelHandler.Common.meshDimension.x / levelHandler.Common.meshSegments) * meshSegmentIndex;
			
			//Y (Height) by PerlinNoise
			float flatOffset			= (levelHandler.FirstPart.isFlat) ? -levelHandler.Common.meshDimension.x : 0.0f;
			// Position within the first section; e.g. 180 with the numbers above gives interpol
			// (180 - 60) / 240 = 0.5.
			float tempXPos				= x + linearTerrainIndex * levelHandler.Common.meshDimension.x;
	        float interpol				= (tempXPos - lengthOfFlatBeginning) / (totalFunctionalLength - lengthOfFlatBeginning);

			if (interpol < 0)
			{
				interpol	= 0;
			}
			else if (interpol > 1)
			{
				interpol	= 1;
			}

			// Note the reverse direction to the hill fade: amplitude grows from 0 to the original
			// range.
			perlinNoise.min				= Mathf.SmoothStep(0, oldPerlinMin, interpol);
			perlinNoise.max				= Mathf.SmoothStep(0, oldPerlinMax, interpol);			

			// Sampling shifted by flatOffset matches the left shift GenerateTerrain applies to
			// flat first parts after index 0, so noise follows world x.
			float yPosByPerlin			= perlinNoise.Generate((deltaPos + x + flatOffset) / levelHandler.Common.hillStretch.x + levelHandler.Common.terrainSeed.offset);

			//Assign the surface point
			surfacepoint.point.x		= x;
			surfacepoint.point.y		= yPosByPerlin;
			surfacepoint.zeroHeight		= 0.0f;
			
			surfacepoints.Add(surfacepoint);
		}
		
		perlinNoise.max	= oldPerlinMax;
		perlinNoise.min	= oldPerlinMin;

		// GenerateTerrain later moves this start left by one mesh width when the index is 1 or
		// more.
		destTerrainPart.terrainInfo.startPosition		= new Vector3(deltaPos, 0.0f, 0.0f);
		destTerrainPart.terrainInfo.terrainWidth		= surfacepoints[surfacepoints.Count - 2].point.x;
		destTerrainPart.terrainInfo.endPosition			= new Vector3(destTerrainPart.terrainInfo.startPosition.x + destTerrainPart.terrainInfo.terrainWidth, 0.0f, 0.0f);
		destTerrainPart.terrainInfo.surfacepoints		= surfacepoints;
    }

    /// <summary>
    /// Main parts are unshaped noise with a zero baseline.
    /// </summary>
    void GetMainPartInfos(ref TerrainPart destTerrainPart, int terrainPartIndex)
    {
		List<Surfacepoint> surfacepoints	= new List<Surfacepoint>();
    	
		float deltaPos						= levelHandler.Common.meshDimension.x * terrainPartIndex;

		for (int meshSegmentIndex = -1; meshSegmentIndex <= levelHandler.Common.meshSegments + 1; ++meshSegmentIndex)
		{
			Surfacepoint surfacepoint		= new Surfacepoint();

			//X (Distance)
			float x							= (levelHandler.Common.meshDimension.x / levelHandler.Common.meshSegments) * meshSegmentIndex;
			
			//Y (Height) by PerlinNoise
			float flatOffset				= (levelHandler.FirstPart.isFlat) ? -levelHandler.Common.meshDimension.x : 0.0f;
			// Sample position equals world x over hillStretch.x plus the seed offset; e.g. width
			// 100, part 4, flat, local 50 gives (400 + 50 - 100) = 350, matching start 300 + 50.
			float yPosByPerlin				= perlinNoise.Generate((deltaPos + x + flatOffset) / levelHandler.Common.hillStretch.x + levelHandler.Common.terrainSeed.offset);

			//Assign the surface point
			surfacepoint.point.x			= x;
			surfacepoint.point.y			= yPosByPerlin;
			surfacepoint.zeroHeight			= 0.0f;
			
			surfacepoints.Add(surfacepoint);
		}

		// The flat shift must match flatOffset above, or the surface would no longer match its
		// noise position.
		destTerrainPart.terrainInfo.startPosition	= new Vector3(levelHandler.Common.meshDimension.x * terrainPartIndex - ((levelHandler.FirstPart.isFlat) ? levelHandler.Common.meshDimension.x : 0.0f), 0.0f, 0.0f);
		destTerrainPart.terrainInfo.terrainWidth	= surfacepoints[surfacepoints.Count - 2].point.x;
		destTerrainPart.terrainInfo.endPosition		= new Vector3(destTerrainPart.terrainInfo.startPosition.x + destTerrainPart.terrainInfo.terrainWidth, 0.0f, 0.0f);
		destTerrainPart.terrainInfo.surfacepoints	= surfacepoints;
    }

    /// <summary>
    /// Last parts tilt the terrain down along downHillAngle while fading the noise out, chaining
    /// each part to the previous part's end.
    /// </summary>
    void GetLastPartInfos(ref TerrainPart[] totalTerrain, ref TerrainPart destTerrainPart, int terrainPartIndex)
    {
		float oldPerlinMin												= perlinNoise.min;
    	float oldPerlinMax												= perlinNoise.max;

		List<Surfacepoint> surfacepoints								= new List<Surfacepoint>();

		// Offset of this part from the first last-part index.
		int linearTerrainIndex											= (levelHandler.GetIndexOfLastPart() - terrainPartIndex) * -1;

		// Angle is in degrees about the z axis.
		Quaternion	rotate												= Quaternion.AngleAxis(levelHandler.LastPart.downHillAngle, Vector3.forward);
		// One segment's length along the rotated axis; e.g. 60 degrees, width 100, 10 segments
		// gives x 5 and y about 8.66.
		Vector3		xAxis												= (rotate * new Vector3(1.0f, 0, 0)).normalized * (levelHandler.Common.meshDimension.x / levelHandler.Common.meshSegments);

		// Parts get narrower with steeper angles: cos(angle) times meshDimension.x, e.g. 50 at 60
		// degrees.
		float	lastPartWidth											= xAxis.x * levelHandler.Common.meshSegments;
		float	totalFunctionalLength									= lastPartWidth * levelHandler.LastPart.numberOfTerrainParts;
		// deltaPos advances by the shortened width lastPartWidth per part. This keeps the noise
		// position in step with startPosition, which is chained from the previous part's end.
		float	deltaPos												= (levelHandler.Common.meshDimension.x) * levelHandler.GetIndexOfLastPart() + (xAxis.x * levelHandler.Common.meshSegments) * linearTerrainIndex;

		for (int meshSegmentIndex = -1; meshSegmentIndex <= levelHandler.Common.meshSegments + 1; ++meshSegmentIndex)
		{
			Surfacepoint surfacepoint	= new Surfacepoint();

			//X (Distance)
			float x						= xAxis.x * meshSegmentIndex;
			
			//Y (Height) by PerlinNoise
			float flatOffset			= (levelHandler.FirstPart.isFlat) ? -levelHandler.Common.meshDimension.x : 0.0f;
			
			// Distance covered since the start of the last section.
			float deltaX				= linearTerrainIndex * (xAxis.x * levelHandler.Common.meshSegments) + x;

			// Overall progress through the last section, clamped to 0..1 below.
			float lengthDeltaDown		= deltaX / totalFunctionalLength;
			float lengthDeltaFadeIn		= (deltaX / totalFunctionalLength) / (levelHandler.LastPart.lengthOfHillStretchFade / 100);
			

			if (lengthDeltaDown < 0)
			{
				lengthDeltaDown	= 0;
			}
			else if (lengthDeltaDown > 1)
			{
				lengthDeltaDown	= 1;
			}

			if (lengthDeltaFadeIn < 0)
			{
				lengthDeltaFadeIn	= 0;
			}
			else if (lengthDeltaFadeIn > 1)
			{
				lengthDeltaFadeIn	= 1;
			}

			// The straight drop along the rotated axis up to this point is scaled by a smoothstep
			// of overall progress, so the descent eases in.
			float yPosDown		= Mathf.SmoothStep(0, xAxis.y * meshSegmentIndex + linearTerrainIndex * xAxis.y * levelHandler.Common.meshSegments, lengthDeltaDown);

			// Noise amplitude fades from full to zero across lengthOfHillStretchFade percent of
			// the section.
			perlinNoise.min				= Mathf.SmoothStep(oldPerlinMin, 0.0f, lengthDeltaFadeIn);
			perlinNoise.max				= Mathf.SmoothStep(oldPerlinMax, 0.0f, lengthDeltaFadeIn);
			
			// The drop is subtracted, so a positive angle goes downward.
			float yPosByPerlin			= perlinNoise.Generate((deltaPos + x + flatOffset) / levelHandler.Common.hillStretch.x + levelHandler.Common.terrainSeed.offset) - yPosDown;

			//Assign the surface point
			surfacepoint.point.x		= x;
			surfacepoint.point.y		= yPosByPerlin;
			// The baseline is the descent without noise.
			surfacepoint.zeroHeight		= -yPosDown;
			
			surfacepoints.Add(surfacepoint);
		}
		
		perlinNoise.max	= oldPerlinMax;
		perlinNoise.min	= oldPerlinMin;

		// Starting at the previous end keeps narrowed parts flush.
		destTerrainPart.terrainInfo.startPosition		= new Vector3(totalTerrain[terrainPartIndex - 1].terrainInfo.endPosition.x, 0.0f, 0.0f);
		destTerrainPart.terrainInfo.terrainWidth		= surfacepoints[surfacepoints.Count - 2].point.x;
		// Unlike the other kinds, endPosition.y here includes noise; GetRampPartInfos starts from
		// this height.
		destTerrainPart.terrainInfo.endPosition			= destTerrainPart.terrainInfo.startPosition + new Vector3(surfacepoints[surfacepoints.Count - 2].point.x, surfacepoints[surfacepoints.Count - 2].point.y, 0.0f);
		destTerrainPart.terrainInfo.surfacepoints		= surfacepoints;
    }

    /// <summary>
    /// Ramps continue from the last part's final slope and height and bend upward by integrating a
    /// changing per-step slope.
    /// </summary>
    void GetRampPartInfos(ref TerrainPart[] totalTerrain, ref TerrainPart destTerrainPart, int terrainPartIndex)
    {
		List<Surfacepoint> surfacepoints					= new List<Surfacepoint>();

		// Offset of this part from the first ramp index.
		int linearTerrainIndex								= (levelHandler.GetIndexOfRampPart() - terrainPartIndex) * -1;
		
		// List indices meshSegments and meshSegments + 1 are the previous part's last step before
		// and at its right edge, giving its final slope.
		Vector2 prevPoint									= totalTerrain[terrainPartIndex - 1].terrainInfo.surfacepoints[levelHandler.Common.meshSegments].point;
		Vector2 lastPoint									= totalTerrain[terrainPartIndex - 1].terrainInfo.surfacepoints[levelHandler.Common.meshSegments + 1].point;
		Vector2 deltaPoint									= lastPoint - prevPoint;
		
		// Previous end height, which includes noise when the previous part is a last part.
		float prevYPos										= totalTerrain[terrainPartIndex - 1].terrainInfo.endPosition.y;
		
		float upMeshSegmentHeight							= levelHandler.RampPart.upValue / levelHandler.Common.meshSegments;
		float xDelta										= levelHandler.Common.meshDimension.x / levelHandler.Common.meshSegments;

		// Length is based on LastPart.numberOfTerrainParts, as written.
		float totalLength									= levelHandler.Common.meshDimension.x * levelHandler.LastPart.numberOfTerrainParts;

		//Up
		float slopeUpDeltaDirYPos							= deltaPoint.y;
		// Starting at -deltaPoint.y makes step 0 land at height 0, so the ramp begins exactly at
		// prevYPos.
		float currentHillDirYPos							= -deltaPoint.y;

		for (int meshSegmentIndex = -1; meshSegmentIndex <= levelHandler.Common.meshSegments + 1; ++meshSegmentIndex)
		{
			Surfacepoint surfacepoint	= new Surfacepoint();

			//X (Distance)
			float deltaX				= linearTerrainIndex * (xDelta * levelHandler.Common.meshSegments) + xDelta * meshSegmentIndex;

			// lengthDeltaUp reaches 1 after lengthOfUpDirection percent of totalLength.
			// Until then the slope grows by upValue/segments per step, and afterwards it shrinks
			// by the same amount.
			float lengthDeltaUp			= (deltaX / totalLength) / (levelHandler.RampPart.lengthOfUpDirection / 100);
			
			if (lengthDeltaUp < 0)
			{
				lengthDeltaUp	= 0;
			}
			else if (lengthDeltaUp > 1)
			{
				lengthDeltaUp	= 1;
			}

			float tmpX		= xDelta * meshSegmentIndex;
            float yPos		= 0;
	            
			// The guard point reuses the starting offset; later points take the slope before it is
			// changed.
			if (meshSegmentIndex < 0)
			{
            	yPos	= currentHillDirYPos;
            }
            else
            {
            	yPos					= currentHillDirYPos + slopeUpDeltaDirYPos;
            	
            	currentHillDirYPos		+= slopeUpDeltaDirYPos;

	            if (lengthDeltaUp < 1)
	            {
					slopeUpDeltaDirYPos	+= upMeshSegmentHeight;
				}
				else
				{
					slopeUpDeltaDirYPos	-= upMeshSegmentHeight;
				}

            }
            

			//Assign the surface point
			surfacepoint.point.x		= tmpX;
			// Ramp points carry no noise, so the baseline equals the surface.
			surfacepoint.point.y		= prevYPos + yPos;
			surfacepoint.zeroHeight		= surfacepoint.point.y;
			
			surfacepoints.Add(surfacepoint);
		}

		destTerrainPart.terrainInfo.startPosition		= new Vector3(totalTerrain[terrainPartIndex - 1].terrainInfo.endPosition.x, 0.0f, 0.0f);
		destTerrainPart.terrainInfo.terrainWidth		= surfacepoints[surfacepoints.Count - 2].point.x;
		// Since point and zeroHeight match, the next ramp part starts at this part's right-edge
		// height.
		destTerrainPart.terrainInfo.endPosition			= destTerrainPart.terrainInfo.startPosition + new Vector3(surfacepoints[surfacepoints.Count - 2].point.x, surfacepoints[surfacepoints.Count - 2].zeroHeight, 0.0f);
		destTerrainPart.terrainInfo.surfacepoints		= surfacepoints;
    }
    
    /// <summary>
    /// Returns the main texture's pixel size, or 1x1 when settings, material or texture are
    /// missing.
    /// </summary>
    Vector2 GetTextureDimension()
    {
    	Vector2 textureDimension	= new Vector2(1.0f, 1.0f);
    	
    	if (levelHandler == null)
    	{
    		return textureDimension;
    	}

    	if (levelHandler.Common.material == null)
    	{
    		return textureDimension;
    	}

    	if (levelHandler.Common.material.mainTexture == null)
    	{
    		return textureDimension;
    	}

    	return new Vector2(levelHandler.Common.material.mainTexture.width, levelHandler.Common.material.mainTexture.height);
    }
}
