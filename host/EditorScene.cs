// The editor scene, as the scene file would hold it: the level tools (LevelHandler, TerrainGenerator,
// LevelExporter, EditorTerrainHandler, EditorSplineTerrainHandler) linked as their fields need, a
// ResourceManager with the terrain and background materials and the level-objects prefab, the level
// objects, and a Billboard. Art is blank placeholders (the Billboard's texture is 256 by 128).
using UnityEngine;

public static partial class Scenes
{
	public static void BuildEditor()
	{
		Engine.SetEditor(true);

		Material terrainMaterial = new Material("TerrainMaterial");
		terrainMaterial.name = "TerrainMaterial";
		Material backgroundMaterial = new Material("BackgroundMaterial");
		backgroundMaterial.name = "BackgroundMaterial";
		Material billboardMaterial = new Material("BillboardMaterial");
		billboardMaterial.name = "BillboardMaterial";
		billboardMaterial.mainTexture = new Texture2D(256, 128);

		// The level-objects prefab: an asset, not a live scene object, so it is kept below an
		// inactive holder (Find and FindObjectsOfType skip it; a copy of it is active).
		GameObject prefabs = new GameObject("Prefabs");
		prefabs.active = false;
		GameObject levelObjectsPrefab = Global.CreateEmptyGameObject(prefabs, "LevelObjects");
		string[] pickups = { "Coin_1", "Coin_2", "Coin_3", "Coin_4", "Coin_5", "FuelCanister_1", "FuelCanister_2", "Souvenir", "TrafficJam" };
		for (int i = 0; i < pickups.Length; i++)
		{
			GameObject pickup = Global.CreateEmptyGameObject(levelObjectsPrefab, pickups[i]);
			pickup.transform.localPosition = new Vector3(30.0f + 25.0f * i, 3.0f, 0.0f);
		}

		GameObject resources = new GameObject("ResourceManager");
		ResourceManager resourceManager = resources.AddComponent<ResourceManager>();
		resourceManager.materials = new Material[] { terrainMaterial, backgroundMaterial };
		resourceManager.levelObjects = new GameObject[] { levelObjectsPrefab };

		// The scene's level objects, found by name by EditorTerrainHandler.
		Global.InstantiateObject(levelObjectsPrefab, null, "LevelObjects");

		LevelHandler levelHandler = new GameObject("LevelHandler").AddComponent<LevelHandler>();
		levelHandler.Common.material = terrainMaterial;
		levelHandler.Common.background.material = backgroundMaterial;
		levelHandler.Common.levelObjectsPrefab = levelObjectsPrefab;
		levelHandler.Common.globalLevelName = "GlobalLevel";

		TerrainGenerator generator = new GameObject("TerrainGenerator").AddComponent<TerrainGenerator>();
		generator.levelHandler = levelHandler;
		generator.terrainPhysicMaterial = new PhysicMaterial();
		generator.terrainPhysicMaterial.name = "TerrainPhysicMaterial";

		EditorTerrainHandler terrainHandler = new GameObject("EditorTerrainHandler").AddComponent<EditorTerrainHandler>();
		terrainHandler.generator = generator;

		EditorSplineTerrainHandler splineTerrainHandler = new GameObject("EditorSplineTerrainHandler").AddComponent<EditorSplineTerrainHandler>();
		splineTerrainHandler.editorTerrainHandler = terrainHandler;
		splineTerrainHandler.generator = generator;

		LevelExporter exporter = new GameObject("LevelExporter").AddComponent<LevelExporter>();
		exporter.levelHandler = levelHandler;
		exporter.generator = generator;
		exporter.editorSplineTerrainHandler = splineTerrainHandler;
		exporter.options.levelName = "Level1";
		exporter.options.globalLevelName = "GlobalLevel";
		exporter.options.splineFilename = "Splinemap";

		Billboard billboard = new GameObject("Billboard").AddComponent<Billboard>();
		billboard.material = billboardMaterial;
		billboard.transform.position = new Vector3(0.0f, 0.0f, 50.0f);
	}
}
