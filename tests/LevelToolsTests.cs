// The level tools in the editor scene: each tool started as a designer would (flags and
// frames), then the rules the tools rest on.
using System;
using System.IO;
using System.Xml;
using UnityEngine;
using Xunit;
using static TempWorld;

/// <summary>
/// Each test starts from Engine.Reset, directly or through BuildEditor, so scene objects and
/// settings from an earlier test never carry over; the tests that write files also open a TempWorld
/// and read the saved XML back through it.
/// </summary>
public class LevelToolsTests
{
	// The editor scene after its first frame (Start has built the terrain).
	static LevelExporter BuildEditor()
	{
		// Reset first so that Find below returns this scene's exporter and not one from an earlier
		// test.
		Engine.Reset();
		Scenes.BuildEditor();
		Engine.Frame(1 / 60f);
		return Find<LevelExporter>();
	}

	/// <summary>
	/// Moves a surface point from part-local to world coordinates by adding the part's
	/// startPosition, with the point's own z taken as zero. Example: startPosition (40, 0, 0) and
	/// point (2.5, 3) give (42.5, 3, 0).
	/// </summary>
	static Vector3 World(TerrainPart part, int point)
	{
		Surfacepoint s = part.terrainInfo.surfacepoints[point];
		return part.terrainInfo.startPosition + new Vector3(s.point.x, s.point.y, 0f);
	}

	// ---- the tools ----

	[Fact]
	public void GenerateTerrain_BuildsJoinedPartsWithMeshesAndAFlatOrHillBeginning()
	{
		LevelExporter exporter = BuildEditor();
		LevelHandler level = exporter.levelHandler;
		// The same exporter generates twice: once with a flat beginning and once with a hill,
		// changing only FirstPart.isFlat between the two runs.
		foreach (bool isFlat in new[] { true, false })
		{
			level.FirstPart.isFlat = isFlat;
			TotalTerrain terrain = exporter.generator.GenerateTerrain();

			Assert.Equal(level.GetTotalNumberOfTerrainParts(), terrain.terrainParts.Length);
			Assert.Equal(isFlat, terrain.isFlatBeginning);
			for (int i = 0; i < terrain.terrainParts.Length; i++)
			{
				TerrainPart part = terrain.terrainParts[i];
				// The points at 0 and Count-1 lie outside the part (the seam check below uses 1
				// and Count-2 as its ends), so 12 surface points make 10 columns: 20 collider
				// vertices, two per column, and (20-2)*3 = 54 triangle indices for the strip.
				int columns = part.terrainInfo.surfacepoints.Count - 2;
				Assert.Equal(i, part.terrainInfo.terrainPartIndex);
				Assert.True(part.mesh.mesh.vertices.Length >= 4);
				// The part keeps its own vertex array next to the Unity mesh, and the mesh's uv
				// array must have one entry for each of those vertices.
				Assert.Equal(part.mesh.vertices.Length, part.mesh.mesh.uv.Length);
				Assert.Equal(columns * 2, part.colliderMesh.mesh.vertices.Length);
				Assert.Equal((columns * 2 - 2) * 3, part.colliderMesh.mesh.triangles.Length);
				// Each part starts where the one before it ends (the begin part joins a flat start only).
				if (i >= 2 || (i == 1 && isFlat))
				{
					TerrainPart before = terrain.terrainParts[i - 1];
					// Count-2 is the earlier part's last point and 1 is this part's first; the
					// outer points at 0 and Count-1 are left out of the seam check.
					Vector3 end = World(before, before.terrainInfo.surfacepoints.Count - 2);
					Assert.True(Vector3.Distance(end, World(part, 1)) < 0.01f, "seam before part " + i);
				}
			}

			// The ramp's first segment keeps the slope of the last part's end, with no kink at the seam.
			TerrainPart ramp = terrain.terrainParts[level.GetIndexOfRampPart()], beforeRamp = terrain.terrainParts[level.GetIndexOfRampPart() - 1];
			int endPoint = beforeRamp.terrainInfo.surfacepoints.Count - 2;
			// Only the y rises are compared, to three decimals: the earlier part's segment from
			// endPoint-1 to endPoint against the ramp's segment from point 0 to point 1.
			Assert.Equal(World(beforeRamp, endPoint).y - World(beforeRamp, endPoint - 1).y, World(ramp, 1).y - World(ramp, 0).y, 3);

			// Point 1 is read in part-local coordinates, so this is the start height relative to
			// the first part's startPosition: exactly 0 for a flat start, above 5 for a hill.
			float startHeight = terrain.terrainParts[level.GetIndexOfFirstPart()].terrainInfo.surfacepoints[1].point.y;
			if (isFlat)
				Assert.Equal(0f, startHeight);
			else
				Assert.True(startHeight > 5f, "hill top " + startHeight);
		}
	}

	[Fact]
	public void GenerateBackgroundTerrain_BuildsThreeConsecutivePartsWithoutColliders()
	{
		LevelExporter exporter = BuildEditor();
		GlobalLevel.Background background = exporter.levelHandler.Background;
		// The background noise is set up before hills are asked for, and the test makes these
		// calls in that order; GenerateBackgroundTerrain(4) then returns parts 4, 5 and 6.
		exporter.generator.InitBackgroundPerlinNoise();

		TerrainBackground hills = exporter.generator.GenerateBackgroundTerrain(4);

		Assert.Equal(3, hills.terrainParts.Length);
		for (int i = 0; i < 3; i++)
		{
			TerrainPart part = hills.terrainParts[i];
			Assert.Equal(4 + i, part.terrainInfo.terrainPartIndex);
			// Background parts sit side by side at meshDimension.x times their index. With a width
			// of 20, parts 4, 5 and 6 start at x 80, 100 and 120.
			Assert.Equal(background.meshDimension.x * (4 + i), part.terrainInfo.startPosition.x);
			// With 10 mesh segments a part has 13 surface points (11 columns plus the two outer
			// points) and a mesh of 22 vertices, two for each column.
			Assert.Equal(background.meshSegments + 3, part.terrainInfo.surfacepoints.Count);
			Assert.Equal((background.meshSegments + 1) * 2, part.mesh.mesh.vertices.Length);
			Assert.Null(part.colliderMesh);
			foreach (Surfacepoint s in part.terrainInfo.surfacepoints)
				Assert.InRange(s.point.y, -background.hillStretch.y / 2, background.hillStretch.y / 2);
		}
	}

	[Fact]
	public void GetTotalColliderMesh_JoinsThePartColliderStripsInWorldSpace()
	{
		LevelExporter exporter = BuildEditor();
		TotalTerrain terrain = exporter.generator.GenerateTerrain();
		// Neighbouring strips share their seam column, so each of the Length-1 seams removes one
		// pair of vertices. Three parts of 20 collider vertices join into 60 - 4 = 56.
		int vertices = -2 * (terrain.terrainParts.Length - 1);
		foreach (TerrainPart part in terrain.terrainParts)
			vertices += part.colliderMesh.vertices.Length;

		// The total mesh is written into terrain through the ref parameter and is read back from
		// terrainInfo-independent totalColliderMesh afterwards.
		exporter.generator.GetTotalColliderMesh(ref terrain);

		Mesh total = terrain.totalColliderMesh.mesh;
		Assert.Equal(vertices, total.vertices.Length);
		// The joined mesh is still one strip: 56 vertices give 54 triangles, 162 indices.
		Assert.Equal((vertices - 2) * 3, total.triangles.Length);
		TerrainPart last = terrain.terrainParts[terrain.terrainParts.Length - 1];
		// The last joined vertex is the last part's local collider vertex plus that part's
		// startPosition, which shows the total mesh is built in world coordinates.
		Assert.Equal(last.terrainInfo.startPosition + last.colliderMesh.vertices[last.colliderMesh.vertices.Length - 1], total.vertices[vertices - 1]);
	}

	[Fact]
	public void EditorTerrainHandler_KeepsOneObjectAPartInStepWithTheSettings()
	{
		LevelExporter exporter = BuildEditor();
		LevelHandler level = exporter.levelHandler;
		EditorTerrainHandler handler = Find<EditorTerrainHandler>();

		// The handler holds one child object per terrain part, in part order.
		GameObject[] parts = Global.GetChilds(handler.gameObject);
		Assert.Equal(level.GetTotalNumberOfTerrainParts(), parts.Length);
		for (int i = 0; i < parts.Length; i++)
		{
			SceneTerrainPart scenePart = parts[i].GetComponent<SceneTerrainPart>();
			Assert.Equal(i, scenePart.sceneTerrainIndex);
			Assert.Equal(i, scenePart.terrainPartIndex);
			// Assert.Same checks that the scene objects use the handler's own Mesh instances (same
			// reference), so later changes to those meshes show up on screen without reassigning
			// them.
			Assert.Same(handler.TotalTerrain.terrainParts[i].mesh.mesh, parts[i].GetComponent<MeshFilter>().sharedMesh);
			Assert.Same(handler.TotalTerrain.terrainParts[i].colliderMesh.mesh, parts[i].GetComponent<MeshCollider>().sharedMesh);
			Assert.Equal(handler.TotalTerrain.terrainParts[i].terrainInfo.startPosition, parts[i].transform.localPosition);
		}

		// A shape setting rewrites the meshes of the same objects.
		Mesh mesh = parts[5].GetComponent<MeshFilter>().sharedMesh;
		// mesh.vertices returns a copy, so oldVertices keeps the values from before the setting
		// changes.
		Vector3[] oldVertices = mesh.vertices;
		level.Common.hillStretch = new Vector2(level.Common.hillStretch.x, level.Common.hillStretch.y * 2f);
		// The handler notices the changed hillStretch during the next frame, without any call from
		// the test.
		Engine.Frame(1 / 60f);
		Assert.Same(mesh, parts[5].GetComponent<MeshFilter>().sharedMesh);
		Assert.NotEqual(oldVertices, mesh.vertices);
		Assert.Equal(handler.TotalTerrain.terrainParts[5].mesh.vertices, mesh.vertices);

		// A part count rebuilds the objects.
		level.MainPart.numberOfTerrainParts += 2;
		Engine.Frame(1 / 60f);
		// Compared with ==, not Assert.Null, because a destroyed Unity object equals null while
		// the array still holds the reference.
		Assert.True(parts[5] == null);
		Assert.Equal(parts.Length + 2, Global.GetChilds(handler.gameObject).Length);

		// OnLoading rebuilds them and replaces the level objects with the level's prefab.
		GameObject oldLevelObjects = GameObject.Find("LevelObjects");
		parts = Global.GetChilds(handler.gameObject);
		handler.OnLoading();
		Assert.True(parts[0] == null && oldLevelObjects == null);
		Assert.Equal(parts.Length, Global.GetChilds(handler.gameObject).Length);
		// The new LevelObjects comes from the level's prefab, so its child count is the prefab's
		// and not that of the objects it replaced.
		Assert.Equal(9, GameObject.Find("LevelObjects").transform.childCount);
	}

	[Fact]
	public void EditorSplineTerrainHandler_MakesSmoothsAndRastersASplinemapIntoASplineTerrain()
	{
		LevelExporter exporter = BuildEditor();
		EditorSplineTerrainHandler splines = exporter.editorSplineTerrainHandler;
		TotalTerrain terrain = Find<EditorTerrainHandler>().TotalTerrain;

		// Organize flags are picked up on the next frame; each tool step here is one flag followed
		// by one frame.
		splines.organize.generateFromEditorTerrainHandler = true;
		Engine.Frame(1 / 60f);
		BezierSpline map = splines.Splinemap;
		Assert.True(map.m_points.Count > 10);
		Assert.True(map.Length > 200f);
		// Points made from the editor terrain all come out as Bezier points, so their handles are
		// kept as set and are not recomputed on Build.
		Assert.All(map.m_points, p => Assert.Equal(BaseSpline.SplinePointType.Bezier, p.m_type));

		// Smoothing shortens handles that reach past the middle toward the nearer neighbour.
		BezierSpline.BezierSplinePoint point = map.m_points[3];
		point.m_prevctrl = new Vector3(-100f, -10f, 0f);
		point.m_nextctrl = new Vector3(100f, 10f, 0f);
		splines.organize.smoothSplinemap = true;
		Engine.Frame(1 / 60f);
		// The nearer neighbour's x distance caps the handle. With neighbours 8 and 12 away, nearer
		// is 8 and the next handle's x must end up in 0..4.
		float nearer = Mathf.Min(point.m_point.x - map.m_points[2].m_point.x, map.m_points[4].m_point.x - point.m_point.x);
		Assert.InRange(point.m_nextctrl.x, 0f, nearer / 2 + 0.001f);
		// The handle keeps its direction: the ratio 10/100 = 0.1 from the hand-set handle survives
		// the shortening, so an x of 4 comes with a y of 0.4.
		Assert.Equal(0.1f, point.m_nextctrl.y / point.m_nextctrl.x, 3);

		splines.organize.rasterizeSplinemap = true;
		splines.organize.generateSplineTerrain = true;
		// Rasterizing and generating the spline terrain are both requested before this single
		// frame.
		Engine.Frame(1 / 60f);
		TotalTerrain splineTerrain = splines.SplineTerrain;
		GameObject[] parts = Global.GetChilds(splines.gameObject);
		// The spline terrain has as many parts as the editor terrain, each with its own child
		// object.
		Assert.Equal(terrain.terrainParts.Length, parts.Length);
		for (int i = 0; i < parts.Length; i++)
		{
			Assert.Same(splineTerrain.terrainParts[i].mesh.mesh, parts[i].GetComponent<MeshFilter>().sharedMesh);
			Assert.Equal(i, parts[i].GetComponent<SceneTerrainPart>().sceneTerrainIndex);
		}
		// The spline terrain passes through the spline's points (found at the same x).
		int checkedPoints = 0;
		foreach (TerrainPart part in splineTerrain.terrainParts)
			for (int s = 1; s < part.terrainInfo.surfacepoints.Count - 1; s++)
				foreach (BezierSpline.BezierSplinePoint p in map.m_points)
					if (Mathf.Abs(World(part, s).x - p.m_point.x) < 0.001f && p != point)
					{
						// The surface must lie within 0.05 in y of the spline point at that x.
						Assert.True(Mathf.Abs(p.m_point.y - World(part, s).y) < 0.05f, "spline point at " + p.m_point.x);
						checkedPoints++;
					}
		Assert.True(checkedPoints > 10);

		splines.organize.removeSplineTerrain = true;
		Engine.Frame(1 / 60f);
		// Removal clears both the SplineTerrain reference and the child objects.
		Assert.Null(splines.SplineTerrain);
		Assert.Empty(Global.GetChilds(splines.gameObject));

		// Without a generator the flag only warns, once.
		splines.generator = null;
		splines.organize.generateSplineTerrain = true;
		Engine.Frame(1 / 60f);
		// The flag is cleared even though nothing could be built, so the request does not run
		// again on later frames.
		Assert.False(splines.organize.generateSplineTerrain);
		Assert.Empty(Global.GetChilds(splines.gameObject));
	}

	[Fact]
	public void LevelExporter_SavesAndLoadsEverySection()
	{
		// The TempWorld stays open for the whole test so that files written by save can be read
		// back by Read and by load.
		using (TempWorld files = new TempWorld())
		{
			LevelExporter exporter = BuildEditor();
			LevelHandler level = exporter.levelHandler;
			EditorSplineTerrainHandler splines = exporter.editorSplineTerrainHandler;
			exporter.options.levelName = "Test";
			exporter.options.globalLevelName = "TestGlobal";
			exporter.options.splineFilename = "TestSplines";
			level.Common.totalTime = 42f;
			level.FirstPart.upValue = 3f;
			level.Other.flyInPosition = new Vector2(1f, 2f);
			splines.organize.generateFromEditorTerrainHandler = true;
			Engine.Frame(1 / 60f);
			int count = splines.Splinemap.m_points.Count;
			exporter.options.startSplinePieceEndsOnIndex = 2;
			// Piece bounds are point indices: the start piece takes points 0..2 and the end piece
			// count-3..count-1, three points each. With 20 points the end piece is 17, 18 and 19.
			exporter.options.endSplinePieceStartInIndex = count - 3;
			Vector3 firstPoint = splines.Splinemap.m_points[0].m_point;

			// All save flags are set together and handled in the next frame; the level, global
			// level and spline data go to three files named in options.
			exporter.save.rawLevel = exporter.save.globalLevel = exporter.save.splinemap = true;
			exporter.save.splineTerrain = exporter.save.startSplinePiece = exporter.save.endSplinePiece = true;
			Engine.Frame(1 / 60f);
			XmlElement levelFile = files.Read("Test").DocumentElement;
			XmlElement splineFile = files.Read("TestSplines").DocumentElement;
			Assert.NotNull(levelFile.SelectSingleNode("RawLevel/Common/TerrainSeed"));
			// The level file holds one TerrainPart element per terrain part in its SplineTerrain
			// section.
			Assert.Equal(level.GetTotalNumberOfTerrainParts(), levelFile.SelectNodes("SplineTerrain/TerrainParts/TerrainPart").Count);
			Assert.Equal("GlobalLevel", files.Read("TestGlobal").DocumentElement.Name);
			Assert.Equal(count, splineFile.SelectNodes("Splinemap/SplinePoint").Count);
			Assert.Equal(3, splineFile.SelectNodes("StartSplinePiece/SplinePoint").Count);
			Assert.Equal(3, splineFile.SelectNodes("EndSplinePiece/SplinePoint").Count);

			// These values are changed first so that the load below can be seen restoring the
			// saved ones.
			level.Common.totalTime = 1f;
			level.FirstPart.upValue = 0f;
			level.Other.flyInPosition = Vector2.zero;
			splines.Splinemap.m_points.Clear();
			exporter.load.rawLevel = exporter.load.globalLevel = exporter.load.splinemap = exporter.load.splineTerrain = true;
			Engine.Frame(1 / 60f);
			Assert.Equal(42f, level.Common.totalTime);
			Assert.Equal(3f, level.FirstPart.upValue);
			Assert.Equal(new Vector2(1f, 2f), level.Other.flyInPosition);
			Assert.Equal(count, splines.Splinemap.m_points.Count);
			// Loading the spline terrain also switches the level to use it on level start.
			Assert.True(level.UseSplineTerrainOnLevelstart);
			Assert.Equal(level.GetTotalNumberOfTerrainParts(), level.SplineTerrain.terrainParts.Length);
			Assert.Equal(level.GetTotalNumberOfTerrainParts(), Global.GetChilds(splines.gameObject).Length);

			// The start piece goes in front of the splinemap, the end piece is moved to the terrain's end.
			exporter.load.startSplinePiece = true;
			Engine.Frame(1 / 60f);
			Assert.Equal(count + 3, splines.Splinemap.m_points.Count);
			// The start piece was cut from points 0..2, so after it is put in front the splinemap
			// still begins at the old first point, now 3 points longer.
			Assert.Equal(firstPoint, splines.Splinemap.m_points[0].m_point);
			exporter.load.endSplinePiece = true;
			Engine.Frame(1 / 60f);
			TerrainPart lastPart = Find<EditorTerrainHandler>().TotalTerrain.terrainParts[level.GetTotalNumberOfTerrainParts() - 1];
			Assert.Equal(count + 5, splines.Splinemap.m_points.Count);
			// The end piece's last point, at index count+4, lands on the x of the last terrain
			// part's end surface point (Count-2), within three decimals.
			Assert.Equal(World(lastPart, lastPart.terrainInfo.surfacepoints.Count - 2).x, splines.Splinemap.m_points[count + 4].m_point.x, 3);

			// A level without a terrain material saves it as "null".
			level.Common.material = null;
			exporter.save.rawLevel = true;
			Engine.Frame(1 / 60f);
			// The save flag is back to false after its frame, as for every save or load request.
			Assert.False(exporter.save.rawLevel);
			Assert.Equal("null", files.Read("Test").DocumentElement.SelectSingleNode("RawLevel/Common").Attributes["material"].Value);

			// Loading from missing files changes nothing and each flag is done.
			exporter.options.levelName = exporter.options.globalLevelName = exporter.options.splineFilename = "Missing";
			exporter.load.rawLevel = exporter.load.globalLevel = exporter.load.splinemap = exporter.load.splineTerrain = true;
			exporter.load.startSplinePiece = exporter.load.endSplinePiece = true;
			Engine.Frame(1 / 60f);
			// Loading from files that do not exist still clears every load flag and leaves
			// totalTime and the splinemap as they were.
			Assert.False(exporter.load.rawLevel || exporter.load.globalLevel || exporter.load.splinemap || exporter.load.splineTerrain || exporter.load.startSplinePiece || exporter.load.endSplinePiece);
			Assert.Equal(42f, level.Common.totalTime);
			Assert.Equal(count + 5, splines.Splinemap.m_points.Count);
		}
	}

	// ---- the rules ----

	[Fact]
	public void TerrainKindIntervals_FollowThePartCounts()
	{
		Engine.Reset();
		LevelHandler level = new GameObject("Level").AddComponent<LevelHandler>();
		level.FirstPart.numberOfTerrainParts = 2;
		level.MainPart.numberOfTerrainParts = 3;
		level.LastPart.numberOfTerrainParts = 2;
		level.RampPart.numberOfTerrainParts = 1;

		// Intervals are running sums of the part counts after one begin part: begin 0, first 1
		// (two parts, 1..2), main 3 (three, 3..5), last 6 (two, 6..7), ramp 8 (one), total 9.
		LevelHandler.TerrainKindIntervals k = level.GetTerrainKindIntervals();

		Assert.Equal(new[] { 0, 1, 3, 6, 8, 9 }, new[] { k.beginIndex, k.firstIndex, k.mainIndex, k.lastIndex, k.rampIndex, k.totalCount });
		Assert.Equal(new[] { 1, 3, 6, 8, 9 }, new[] { level.GetIndexOfFirstPart(), level.GetIndexOfMainPart(), level.GetIndexOfLastPart(), level.GetIndexOfRampPart(), level.GetTotalNumberOfTerrainParts() });
	}

	[Fact]
	public void ValidateVariables_KeepsBrokenSettingsBuildable()
	{
		LevelExporter exporter = BuildEditor();
		LevelHandler level = exporter.levelHandler;
		level.Common.meshSegments = 0;
		level.Common.meshDimension = Vector2.zero;
		level.Common.hillStretch = Vector2.zero;
		level.MainPart.numberOfTerrainParts = 0;
		level.MainPart.lengthOfHillFadeIn = 0f;
		level.FirstPart.isFlat = false;
		level.FirstPart.lengthOfUpDirection = 0f;
		level.LastPart.numberOfTerrainParts = 0;
		level.LastPart.downHillAngle = 90f;
		level.LastPart.lengthOfHillStretchFade = 0f;
		level.RampPart.lengthOfUpDirection = 0f;
		level.Background.meshSegments = 0;
		level.Background.meshDimension = Vector2.zero;

		// GenerateTerrain corrects the settings themselves, as the asserts below read them back
		// from the level after the call.
		TotalTerrain terrain = exporter.generator.GenerateTerrain();
		exporter.generator.InitBackgroundPerlinNoise();
		TerrainBackground hills = exporter.generator.GenerateBackgroundTerrain(0);

		// Zero mesh segments become 3 and zero part counts become 1; a 90 degree downhill angle is
		// lowered below 90.
		Assert.Equal(3, level.Common.meshSegments);
		Assert.Equal(1, level.MainPart.numberOfTerrainParts);
		Assert.Equal(1, level.LastPart.numberOfTerrainParts);
		Assert.True(level.LastPart.downHillAngle < 90f);
		// Every vertex of every part and of the background part must be a finite number, with no
		// NaN or infinity from the zero lengths and sizes.
		foreach (TerrainPart part in terrain.terrainParts)
			foreach (Vector3 v in part.mesh.vertices)
				Assert.True(float.IsFinite(v.x) && float.IsFinite(v.y), "part " + part.terrainInfo.terrainPartIndex);
		foreach (Vector3 v in hills.terrainParts[0].mesh.vertices)
			Assert.True(float.IsFinite(v.x) && float.IsFinite(v.y));
	}

	[Fact]
	public void PerlinNoise_IsSmoothTheSameForASeedAndInsideMinMax()
	{
		Engine.Reset();
		PerlinNoise a = new PerlinNoise { seed = 5, min = -2f, max = 3f };
		PerlinNoise b = new PerlinNoise { seed = 5, min = -2f, max = 3f };
		PerlinNoise other = new PerlinNoise { seed = 6, min = -2f, max = 3f };
		// last starts at the value for x = -10, so the first step compared is zero.
		float last = a.Generate(-10f);
		bool differs = false;
		// Steps of 0.01 over x from -10 to 40: values for equal seeds must match exactly, stay
		// within min..max, and move less than 0.2 per step. Seed 6 must differ from seed 5 by more
		// than 0.1 somewhere.
		for (float x = -10f; x < 40f; x += 0.01f)
		{
			float y = a.Generate(x);
			Assert.Equal(y, b.Generate(x));
			Assert.InRange(y, -2f, 3f);
			Assert.True(Mathf.Abs(y - last) < 0.2f, "jump at " + x);
			differs |= Mathf.Abs(y - other.Generate(x)) > 0.1f;
			last = y;
		}
		Assert.True(differs);

		// Through the generator: the same seed gives the same hills, another seed others.
		LevelExporter exporter = BuildEditor();
		// Each call generates the whole terrain again and reads point 4 of part 6 in world
		// coordinates.
		float Height() => World(exporter.generator.GenerateTerrain().terrainParts[6], 4).y;
		float first = Height();
		Assert.Equal(first, Height());
		// Changing the seed and generating again must move that point.
		exporter.levelHandler.Common.terrainSeed.seed++;
		Assert.NotEqual(first, Height());
	}

	[Fact]
	public void BezierSpline_BuildsSmoothHandlesMeasuresAndIteratesFromBothEnds()
	{
		Engine.Reset();
		BezierSpline line = new BezierSpline();
		line.AppendPoint(new Vector3(0f, 0f, 0f), BaseSpline.SplinePointType.Smooth);
		line.AppendPoint(new Vector3(10f, 0f, 0f), BaseSpline.SplinePointType.Smooth);
		line.AppendPoint(new Vector3(20f, 0f, 0f), BaseSpline.SplinePointType.Smooth);
		line.Build();

		Assert.Equal(20f, line.Length, 3);
		// For three smooth points 10 apart in a line, the middle point's handles are a sixth of
		// the 20 span between its neighbours, ±20/6 ≈ 3.33 along x.
		Assert.Equal(new Vector3(20f / 6f, 0f, 0f), line.m_points[1].m_nextctrl);
		Assert.Equal(new Vector3(-20f / 6f, 0f, 0f), line.m_points[1].m_prevctrl);
		BaseSpline.SplineIterator forward = line.GetIterator();
		// The forward iterator starts at the first point, the reverse one at the last, and Iterate
		// moves each by a distance along the curve toward the other end.
		BaseSpline.SplineIterator backward = line.GetReverseIterator();
		Assert.Equal(Vector3.zero, forward.GetPosition());
		Assert.Equal(new Vector3(20f, 0f, 0f), backward.GetPosition());
		forward.Iterate(5f);
		backward.Iterate(5f);
		Assert.Equal(5f, forward.GetPosition().x, 1);
		Assert.Equal(15f, backward.GetPosition().x, 1);
		// Iterating past the end stops at the last point: 5 + 100 is far beyond the length of 20,
		// and the position is (20, 0, 0).
		forward.Iterate(100f);
		Assert.Equal(new Vector3(20f, 0f, 0f), forward.GetPosition());

		// A bend is longer than its chord; Bezier points keep their handles.
		BezierSpline bend = new BezierSpline();
		bend.AppendPoint(new Vector3(0f, 0f, 0f), BaseSpline.SplinePointType.Smooth);
		bend.AppendPoint(new Vector3(10f, 10f, 0f), BaseSpline.SplinePointType.Bezier);
		bend.AppendPoint(new Vector3(20f, 0f, 0f), BaseSpline.SplinePointType.Smooth);
		bend.m_points[1].m_nextctrl = new Vector3(3f, 0f, 0f);
		bend.Build();
		Assert.Equal(new Vector3(3f, 0f, 0f), bend.m_points[1].m_nextctrl);
		// The bend must be longer than its two straight chords, 2 * sqrt(200) ≈ 28.28, and shorter
		// than 40.
		Assert.InRange(bend.Length, 2f * Mathf.Sqrt(200f), 40f);

		line.RemoveAllPoints();
		// Removing all points brings Length back to 0.
		Assert.Equal(0f, line.Length);
	}

	[Fact]
	public void SaveAndLoad_GiveTheSameTerrainAndSplineTerrain()
	{
		using (new TempWorld())
		{
			LevelExporter exporter = BuildEditor();
			exporter.options.levelName = "RoundTrip";
			exporter.options.globalLevelName = "RoundTripGlobal";
			exporter.levelHandler.Common.terrainSeed.seed = 7;
			// 9.5, 5.25 and 21.5 are exact binary fractions, so their text form reads back to the
			// same float and exact equality can be asserted below.
			exporter.levelHandler.Common.hillStretch = new Vector2(9.5f, 5.25f);
			exporter.levelHandler.MainPart.numberOfTerrainParts = 5;
			exporter.levelHandler.LastPart.downHillAngle = 21.5f;
			exporter.editorSplineTerrainHandler.organize.generateFromEditorTerrainHandler = true;
			exporter.editorSplineTerrainHandler.organize.generateSplineTerrain = true;
			Engine.Frame(1 / 60f);
			TotalTerrain before = exporter.generator.GenerateTerrain();
			TotalTerrain splineBefore = exporter.editorSplineTerrainHandler.SplineTerrain;
			exporter.save.rawLevel = exporter.save.globalLevel = exporter.save.splineTerrain = true;
			Engine.Frame(1 / 60f);

			// BuildEditor resets the engine, so the second scene gets these settings only from the
			// files saved above.
			exporter = BuildEditor();
			exporter.options.levelName = "RoundTrip";
			exporter.options.globalLevelName = "RoundTripGlobal";
			exporter.load.rawLevel = exporter.load.globalLevel = exporter.load.splineTerrain = true;
			Engine.Frame(1 / 60f);
			TotalTerrain after = exporter.generator.GenerateTerrain();
			TotalTerrain splineAfter = exporter.levelHandler.SplineTerrain;

			// Plain and spline terrain are compared the same way: part count, start positions,
			// every surface point and every mesh vertex, all exactly.
			foreach (TotalTerrain[] pair in new[] { new[] { before, after }, new[] { splineBefore, splineAfter } })
			{
				Assert.Equal(pair[0].terrainParts.Length, pair[1].terrainParts.Length);
				for (int i = 0; i < pair[0].terrainParts.Length; i++)
				{
					TerrainPart.TerrainInfo a = pair[0].terrainParts[i].terrainInfo, b = pair[1].terrainParts[i].terrainInfo;
					Assert.Equal(a.startPosition, b.startPosition);
					Assert.Equal(a.surfacepoints.Count, b.surfacepoints.Count);
					for (int s = 0; s < a.surfacepoints.Count; s++)
						Assert.Equal(a.surfacepoints[s].point, b.surfacepoints[s].point);
					Assert.Equal(pair[0].terrainParts[i].mesh.vertices, pair[1].terrainParts[i].mesh.vertices);
				}
			}
		}
	}

	[Fact]
	public void LoadRawLevel_KeepsOldValuesForMissingElementsAndNonNumbers()
	{
		LevelExporter exporter = BuildEditor();
		RawLevel.Common common = exporter.levelHandler.Common;
		common.meshSegments = 12;
		common.meshDimension = new Vector2(21f, 6f);
		XmlDocument doc = new XmlDocument();
		// meshSegments is not a number, meshDimension is absent, totalTime and the MainPart part
		// count are valid.
		doc.LoadXml("<TerrainLevel><RawLevel><Common meshSegments=\"twelve\" totalTime=\"33\" /><MainPart numberOfTerrainParts=\"4\" /></RawLevel></TerrainLevel>");
		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		// The load reports bad numbers on Console, so Console is sent to log for the call and
		// restored in finally even if the load throws.
		Console.SetOut(log);
		try
		{
			exporter.LoadRawLevel(doc);
		}
		finally
		{
			Console.SetOut(console);
		}

		// A value that does not parse keeps the old 12 and is reported; a missing attribute keeps
		// the old meshDimension.
		Assert.Equal(12, common.meshSegments);
		Assert.Contains("Invalid Attribute-Number meshSegments", log.ToString());
		Assert.Equal(new Vector2(21f, 6f), common.meshDimension);
		Assert.Equal(33f, common.totalTime);
		Assert.Equal(4, exporter.levelHandler.MainPart.numberOfTerrainParts);

		// A file without a RawLevel element changes nothing.
		doc.LoadXml("<TerrainLevel useSplineTerrainOnLevelstart=\"True\" />");
		exporter.LoadRawLevel(doc);
		Assert.Equal(33f, common.totalTime);
		Assert.False(exporter.levelHandler.UseSplineTerrainOnLevelstart);
	}
}
