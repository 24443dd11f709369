using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The ride's terrain: loads each level through the LevelExporter, builds one object a terrain
/// part under this object, replaces the level objects and answers the hill queries in world space.
/// </summary>
public class TerrainHandler : MonoBehaviour
{
	public TerrainGenerator generator;
	public LevelExporter levelExporter;
	public CharacterController characterController;

	private TotalTerrain terrain;
	private GameObject levelObjects;

	/// <summary>
	/// Loads the raw level levelName, the global level it names and, unless in endless mode, its
	/// spline terrain when the level asks for it; otherwise the terrain is generated from the noise.
	/// On the first level (placeOnGround) the car is put on the ground start position.
	/// </summary>
	public void ResetForNewLevel(bool isEndlessMode, string levelName, bool placeOnGround)
	{
		LevelHandler levelHandler = generator.levelHandler;

		levelExporter.options.levelName = levelName;
		levelExporter.LoadRawLevel();
		levelExporter.options.globalLevelName = levelHandler.Common.globalLevelName;
		levelExporter.LoadGlobalLevel();

		terrain = null;
		if (isEndlessMode == false && levelHandler.UseSplineTerrainOnLevelstart)
		{
			terrain = levelExporter.LoadSplineTerrain();
		}
		if (terrain == null)
		{
			terrain = generator.GenerateTerrain();
		}

		CreateTerrainObjects();
		ReplaceLevelObjects();

		if (placeOnGround)
		{
			Vector3 pos = characterController.transform.position;
			pos.x = levelHandler.Other.groundStartPosition.x;
			pos.y = levelHandler.Other.groundStartPosition.y;
			characterController.transform.position = pos;
			characterController.GroundToTerrain();
		}
	}

	public int GetRenderQueue()
	{
		return generator.levelHandler.Common.material.renderQueue;
	}

	/// <summary>
	/// The index of the part whose x span holds the car: -1 before the first part, the last part
	/// past the end. A part begins at its first drawn surface point, so at an edge the later part wins.
	/// </summary>
	public int GetCurrentGroundedTerrainPartIndex()
	{
		return GetTerrainPartIndexOnPosition(characterController.transform.position.x);
	}

	public Vector3 GetCurrentPlayerHillDirection()
	{
		return GetHillDirection(characterController.transform.position.x);
	}

	public float GetHillHeightOnPosition(Vector3 position)
	{
		float height, zeroHeight;
		Vector3 direction;
		GetSurface(position.x, out height, out zeroHeight, out direction);
		return height;
	}

	public float GetHillZeroHeightOnPosition(float x)
	{
		float height, zeroHeight;
		Vector3 direction;
		GetSurface(x, out height, out zeroHeight, out direction);
		return zeroHeight;
	}

	public Vector3 GetHillDirection(float x)
	{
		float height, zeroHeight;
		Vector3 direction;
		GetSurface(x, out height, out zeroHeight, out direction);
		return direction;
	}

	private int GetTerrainPartIndexOnPosition(float x)
	{
		TerrainPart[] parts = terrain.terrainParts;

		for (int i = parts.Length - 1; i >= 0; i--)
		{
			if (x >= GetPartBeginX(parts[i]))
			{
				return i;
			}
		}

		return -1;
	}

	private float GetPartBeginX(TerrainPart part)
	{
		return transform.position.x + part.terrainInfo.startPosition.x + part.terrainInfo.surfacepoints[1].point.x;
	}

	/// <summary>
	/// Reads the surface at world x on the segment under it (of the part that holds x; of the first
	/// part before it): the surface height and zero height, linear between the segment's points,
	/// and the segment's direction.
	/// </summary>
	private void GetSurface(float x, out float height, out float zeroHeight, out Vector3 direction)
	{
		TerrainPart part = terrain.terrainParts[Mathf.Max(GetTerrainPartIndexOnPosition(x), 0)];
		List<Surfacepoint> points = part.terrainInfo.surfacepoints;
		Vector3 start = transform.position + part.terrainInfo.startPosition;

		float localX = x - start.x;
		int i = 0;
		while (i < points.Count - 2 && points[i + 1].point.x <= localX)
		{
			i++;
		}

		Surfacepoint a = points[i];
		Surfacepoint b = points[i + 1];
		float t = Mathf.Clamp01((localX - a.point.x) / (b.point.x - a.point.x));

		height = start.y + Mathf.Lerp(a.point.y, b.point.y, t);
		zeroHeight = start.y + Mathf.Lerp(a.zeroHeight, b.zeroHeight, t);
		direction = new Vector3(b.point.x - a.point.x, b.point.y - a.point.y, 0.0f).normalized;
	}

	private void CreateTerrainObjects()
	{
		LevelHandler levelHandler = generator.levelHandler;

		// Destroy old childs
		GameObject[] childs = Global.GetChilds(gameObject);
		for (int a = 0; a < childs.Length; a++)
			DestroyImmediate(childs[a]);

		for (int i = 0; i < terrain.terrainParts.Length; i++)
		{
			TerrainPart tPart = terrain.terrainParts[i];
			GameObject terrainObject = Global.CreateEmptyGameObject(gameObject, "Terrain_" + (i + 1).ToString());
			SceneTerrainPart sceneTerrainPart = terrainObject.AddComponent<SceneTerrainPart>();
			MeshFilter terrainMesh = terrainObject.AddComponent<MeshFilter>();
			MeshRenderer terrainRenderer = terrainObject.AddComponent<MeshRenderer>();
			MeshCollider terrainCollider = terrainObject.AddComponent<MeshCollider>();

			// The car reports at most two grounds, so neighbouring parts take the indices 0 and 1 in turn.
			sceneTerrainPart.sceneTerrainIndex = i % 2;
			sceneTerrainPart.terrainPartIndex = tPart.terrainInfo.terrainPartIndex;
			terrainRenderer.material = levelHandler.Common.material;
			terrainCollider.material = generator.terrainPhysicMaterial;
			terrainMesh.sharedMesh = tPart.mesh.mesh;
			terrainCollider.sharedMesh = tPart.colliderMesh.mesh;
			terrainObject.transform.localPosition = tPart.terrainInfo.startPosition;
		}
	}

	private void ReplaceLevelObjects()
	{
		if (levelObjects == null)
			levelObjects = GameObject.Find("LevelObjects");
		if (levelObjects != null)
			DestroyImmediate(levelObjects);

		ResourceManager resourceManager = FindObjectOfType(typeof(ResourceManager)) as ResourceManager;
		if (resourceManager != null)
		{
			GameObject levelObjectsPrefab = generator.levelHandler.Common.levelObjectsPrefab;
			if (levelObjectsPrefab != null)
			{
				levelObjects = Global.InstantiateObject(levelObjectsPrefab, null, "LevelObjects");
				levelObjects.SetActiveRecursively(true);
			}
			else
				Debug.LogWarning("TerrainHandler.ResetForNewLevel(): LevelObjectsPrefab in TerrainLevel is null. No Objects in this Level.");
		}
		else
		{
			Debug.LogWarning("TerrainHandler.ResetForNewLevel(): Can't find ResourceManger and load LevelObjects.");
		}
	}
}
