/*
 * Keeps the scene's terrain in step with a TerrainGenerator's level settings while editing, by
 * generating a TotalTerrain and creating one child per part with mesh, renderer, collider and
 * SceneTerrainPart. Each Update compares the generator's settings with a snapshot from the
 * previous frame. Changes that leave the part layout alone only refill the existing meshes, while
 * changes to part counts or to the first part's isFlat destroy and recreate all children.
 * OnLoading forces a full rebuild and also replaces the LevelObjects instance with the level's
 * prefab.
 */
using UnityEngine;
using System;


[ExecuteInEditMode]
public class EditorTerrainHandler : MonoBehaviour
{
    /// <summary>
    /// Held only in a private field, so it starts from each type's default values whenever the
    /// component is loaded, and the first comparison can raise a value update.
    /// </summary>
    public class BufferedSettings
    {
        public RawLevel.Common common = new RawLevel.Common();
        public GlobalLevel.BeginPart beginPart = new GlobalLevel.BeginPart();
        public GlobalLevel.FirstPart firstPart = new GlobalLevel.FirstPart();
        public RawLevel.MainPart mainPart = new RawLevel.MainPart();
        public GlobalLevel.LastPart lastPart = new GlobalLevel.LastPart();
        public GlobalLevel.RampPart rampPart = new GlobalLevel.RampPart();
    }

    /// <summary>
    /// Must be assigned, because Start and every Update dereference it.
    /// </summary>
    public TerrainGenerator   generator;

    public TotalTerrain TotalTerrain { get { return (terrain); } }

    /// <summary>
    /// Acts as a button: while true, the next Update rebuilds all terrain objects and then sets it
    /// back to false.
    /// </summary>
    public bool generateNewTerrain = true;
    /// <summary>
    /// When false, setting changes are not detected and the snapshot is not refreshed, so changes
    /// made in the meantime are picked up once it is switched back on.
    /// </summary>
    public bool updateInLiveTime = true;

    private EditorTerrainHandler.BufferedSettings lastFrameSettings = new EditorTerrainHandler.BufferedSettings();
    private TotalTerrain terrain;
    private GameObject[] terrainObjects;
    private GameObject levelObjects;
    /// <summary>
    /// False until the first CreateNewTerrain, so that first call always builds.
    /// </summary>
    private bool isInit = false;
    /// <summary>
    /// Set by ControlChanges for changes that keep the part layout, and handled by
    /// UpdateTerrainValues.
    /// </summary>
    private bool updateTerrainValues = false;
    /// <summary>
    /// Set for part-count changes and by OnLoading, and forces CreateNewTerrain to rebuild.
    /// </summary>
    private bool updateTerrain = false;
    

    // --------------------------------
    void Start()
    {

		// Remembered so a later level load can destroy this instance before creating a new one.
		levelObjects = GameObject.Find("LevelObjects");
        CreateNewTerrain();
    }
    
    
    
    // -----------------
    void Update()
    {
        // Order matters: ControlChanges raises the flags, CreateNewTerrain rebuilds the children
        // at the new count, and only then does UpdateTerrainValues index terrainObjects by the
        // current part count.
        ControlChanges();
        CreateNewTerrain();
        UpdateTerrainValues();
    }

    // -----------------
    public void OnLoading()
    {
        // Setting updateTerrain lets the rebuild pass the early return; the same call clears the
        // flag again.
        updateTerrain = true;
        CreateNewTerrain(true);
    }

    // -----------------
    void ControlChanges()
    {
        if (updateInLiveTime == false)
            return;

        // A change in any of these values only refreshes meshes and materials in place.
        if (generator.levelHandler.Common.meshSegments != lastFrameSettings.common.meshSegments ||
            generator.levelHandler.Common.hillStretch != lastFrameSettings.common.hillStretch ||
            generator.levelHandler.Common.meshDimension != lastFrameSettings.common.meshDimension ||
            generator.levelHandler.Common.textureScale != lastFrameSettings.common.textureScale ||
            generator.levelHandler.Common.colliderDeltaPos != lastFrameSettings.common.colliderDeltaPos ||
            generator.levelHandler.Common.terrainSeed.seed != lastFrameSettings.common.terrainSeed.seed ||
            generator.levelHandler.Common.terrainSeed.offset != lastFrameSettings.common.terrainSeed.offset ||
            generator.levelHandler.Common.terrainSeed.randomOnStart != lastFrameSettings.common.terrainSeed.randomOnStart ||
            generator.levelHandler.BeginPart.downValue != lastFrameSettings.beginPart.downValue ||
            generator.levelHandler.FirstPart.lengthOfFlatBeginning != lastFrameSettings.firstPart.lengthOfFlatBeginning ||
            generator.levelHandler.FirstPart.upValue != lastFrameSettings.firstPart.upValue ||
            generator.levelHandler.FirstPart.lengthOfUpDirection != lastFrameSettings.firstPart.lengthOfUpDirection ||
            generator.levelHandler.MainPart.lengthOfHillFadeIn != lastFrameSettings.mainPart.lengthOfHillFadeIn ||
            generator.levelHandler.LastPart.downHillAngle != lastFrameSettings.lastPart.downHillAngle ||
            generator.levelHandler.LastPart.hillStretchY != lastFrameSettings.lastPart.hillStretchY ||
            generator.levelHandler.LastPart.lengthOfHillStretchFade != lastFrameSettings.lastPart.lengthOfHillStretchFade ||
            generator.levelHandler.RampPart.upValue != lastFrameSettings.rampPart.upValue ||
            generator.levelHandler.RampPart.lengthOfUpDirection != lastFrameSettings.rampPart.lengthOfUpDirection
            )
        {
            updateTerrainValues = true;
        }

        // A change here needs a full rebuild of the children rather than an in-place refresh.
        if (generator.levelHandler.FirstPart.numberOfTerrainParts != lastFrameSettings.firstPart.numberOfTerrainParts ||
            generator.levelHandler.FirstPart.isFlat != lastFrameSettings.firstPart.isFlat ||
            generator.levelHandler.MainPart.numberOfTerrainParts != lastFrameSettings.mainPart.numberOfTerrainParts ||
            generator.levelHandler.LastPart.numberOfTerrainParts != lastFrameSettings.lastPart.numberOfTerrainParts ||
            generator.levelHandler.RampPart.numberOfTerrainParts != lastFrameSettings.rampPart.numberOfTerrainParts
            )
        {
            updateTerrain = true;
        }

        // update settings for next cycle
        lastFrameSettings.common.meshSegments = generator.levelHandler.Common.meshSegments;
        // The snapshot is refreshed every frame after the comparisons, so each change raises its
        // flag only once.
        lastFrameSettings.common.hillStretch = generator.levelHandler.Common.hillStretch;
        lastFrameSettings.common.meshDimension = generator.levelHandler.Common.meshDimension;
        lastFrameSettings.common.textureScale = generator.levelHandler.Common.textureScale;
        lastFrameSettings.common.colliderDeltaPos = generator.levelHandler.Common.colliderDeltaPos;
        lastFrameSettings.common.terrainSeed.seed = generator.levelHandler.Common.terrainSeed.seed;
        lastFrameSettings.common.terrainSeed.randomOnStart = generator.levelHandler.Common.terrainSeed.randomOnStart;
        lastFrameSettings.common.terrainSeed.offset = generator.levelHandler.Common.terrainSeed.offset;
        lastFrameSettings.beginPart.downValue = generator.levelHandler.BeginPart.downValue;
        lastFrameSettings.firstPart.lengthOfFlatBeginning = generator.levelHandler.FirstPart.lengthOfFlatBeginning;
        lastFrameSettings.firstPart.lengthOfUpDirection = generator.levelHandler.FirstPart.lengthOfUpDirection;
        lastFrameSettings.firstPart.upValue = generator.levelHandler.FirstPart.upValue;
        lastFrameSettings.firstPart.isFlat = generator.levelHandler.FirstPart.isFlat;
        lastFrameSettings.mainPart.lengthOfHillFadeIn = generator.levelHandler.MainPart.lengthOfHillFadeIn;
        lastFrameSettings.lastPart.downHillAngle = generator.levelHandler.LastPart.downHillAngle;
        lastFrameSettings.lastPart.hillStretchY = generator.levelHandler.LastPart.hillStretchY;
        lastFrameSettings.lastPart.lengthOfHillStretchFade = generator.levelHandler.LastPart.lengthOfHillStretchFade;
        lastFrameSettings.rampPart.upValue = generator.levelHandler.RampPart.upValue;
        lastFrameSettings.rampPart.lengthOfUpDirection = generator.levelHandler.RampPart.lengthOfUpDirection;

        lastFrameSettings.firstPart.numberOfTerrainParts = generator.levelHandler.FirstPart.numberOfTerrainParts;
        lastFrameSettings.mainPart.numberOfTerrainParts = generator.levelHandler.MainPart.numberOfTerrainParts;
        lastFrameSettings.lastPart.numberOfTerrainParts = generator.levelHandler.LastPart.numberOfTerrainParts;
        lastFrameSettings.rampPart.numberOfTerrainParts = generator.levelHandler.RampPart.numberOfTerrainParts;
    }

    // ----------------
    void UpdateTerrainValues()
    {
        if (updateTerrainValues == false)
            return;

        // Generates a fresh terrain and copies its data into the existing meshes, keeping the
        // child objects; materials are reassigned as well, so a changed level material is applied.
        terrain = generator.GenerateTerrain();
        int terrainCount = generator.levelHandler.GetTotalNumberOfTerrainParts();
        // Relies on terrainObjects holding at least as many entries as the current part count,
        // which the rebuild earlier in Update keeps true when part counts change.
        for (int i = 0; i < terrainCount; i++)
        {
            MeshRenderer terrainRenderer = terrainObjects[i].GetComponent<MeshRenderer>();
            MeshCollider terrainCollider = terrainObjects[i].GetComponent<MeshCollider>();
            terrainRenderer.material = generator.levelHandler.Common.material;
            terrainCollider.material = generator.terrainPhysicMaterial;

            // False means the meshes already on the filter and collider are cleared and refilled
            // rather than replaced.
            AttachNewTerrainPart(terrainObjects[i], i, false);
        }

        updateTerrainValues = false;
    }

    // -----------------
    private void CreateNewTerrain(bool levelWasLoadedFlag = false)
    {
        // Runs on the first call, or when generateNewTerrain or updateTerrain is set; otherwise it
        // returns at once.
        if (generateNewTerrain == false && updateTerrain == false && isInit == true)
            return;

        // Destroy old childs
        GameObject[] childs = Global.GetChilds(gameObject);
        // All children of this GameObject are destroyed, with DestroyImmediate because this runs
        // in edit mode.
        for (int a = 0; a < childs.Length; a++)
            DestroyImmediate(childs[a]);

        terrain = generator.GenerateTerrain();
        int terrainCount = generator.levelHandler.GetTotalNumberOfTerrainParts();
        terrainObjects = new GameObject[terrainCount];

        for (int i = 0; i < terrainCount; i++)
        {
            terrainObjects[i] = Global.CreateEmptyGameObject(gameObject, "Terrain_" + (i + 1).ToString());
            SceneTerrainPart sceneTerrainPart = terrainObjects[i].AddComponent<SceneTerrainPart>();
            terrainObjects[i].AddComponent<MeshFilter>();
            MeshRenderer terrainRenderer = terrainObjects[i].AddComponent<MeshRenderer>();
            MeshCollider terrainCollider = terrainObjects[i].AddComponent<MeshCollider>();
            sceneTerrainPart.sceneTerrainIndex = i;
            terrainRenderer.material = generator.levelHandler.Common.material;
            terrainCollider.material = generator.terrainPhysicMaterial;

            // True assigns the freshly generated meshes directly, so every child starts with its
            // own meshes that UpdateTerrainValues can later refill.
            AttachNewTerrainPart(terrainObjects[i], i, true);
        }
       
        // Only a level load replaces the LevelObjects instance; a ResourceManager must exist in
        // the scene, though here it is only looked up.
        if (levelWasLoadedFlag == true)
        {
            if (levelObjects != null)
                DestroyImmediate(levelObjects);
            ResourceManager resourceManager = FindObjectOfType(typeof(ResourceManager)) as ResourceManager;
            if (resourceManager != null)
            {
                GameObject levelObjectsPrefab = generator.levelHandler.Common.levelObjectsPrefab;
                if (levelObjectsPrefab != null)
                    levelObjects = Global.InstantiateObject(levelObjectsPrefab, null, "LevelObjects");
                else
                    Debug.LogWarning("TerrainHandler.ResetForNewLevel(): LevelObjectsPrefab in TerrainLevel is null. No Objects in this Level.");
            }
            else
            {
                Debug.LogWarning("TerrainHandler.ResetForNewLevel(): Can't find ResourceManger and load LevelObjects.");
            }
        }

        // Releases meshes left without users by the destroyed children.
        Resources.UnloadUnusedAssets();
        // reset the Flags
        generateNewTerrain = false;
        updateTerrain = false;
        // Marks the first build as done, so later calls depend on the flags.
        isInit = true;
        levelWasLoadedFlag = false;
    }


    // -------------------------
    private void AttachNewTerrainPart(GameObject destObject, int terrainPartIndex, bool withMesh = false)
    {
        MeshFilter terrainMesh = destObject.GetComponent<MeshFilter>();
        MeshCollider terrainCollider = destObject.GetComponent<MeshCollider>();      
        SceneTerrainPart sceneTerrainPart = destObject.GetComponent<SceneTerrainPart>();
        
        TerrainPart tPart = terrain.terrainParts[terrainPartIndex];

        // False refills the filter's existing mesh; true assigns the part's own mesh.
        if (withMesh == false)
        {
            Mesh existingMesh = terrainMesh.sharedMesh;
            terrainMesh.sharedMesh = null;
            // Clear comes first, so old triangle indices are never checked against a new, possibly
            // shorter, vertex array.
            existingMesh.Clear();
            existingMesh.vertices = tPart.mesh.vertices;
            existingMesh.triangles = tPart.mesh.triangles;
            existingMesh.normals = tPart.mesh.normals;
            existingMesh.uv = tPart.mesh.uvs;
            existingMesh.tangents = tPart.mesh.tangents;
            terrainMesh.mesh = existingMesh;
        }
        else
        {
            terrainMesh.sharedMesh = tPart.mesh.mesh;
        }

        if (withMesh == false)
        {
            Mesh existingMesh = terrainCollider.sharedMesh;
            // Nulling and reassigning the collider's mesh makes MeshCollider rebuild from the new
            // data.
            terrainCollider.sharedMesh = null;
            existingMesh.Clear();
            existingMesh.vertices = tPart.colliderMesh.vertices;
            existingMesh.triangles = tPart.colliderMesh.triangles;
            terrainCollider.sharedMesh = existingMesh;
        }
        else
        {
            terrainCollider.sharedMesh = tPart.colliderMesh.mesh;
        }

        sceneTerrainPart.terrainPartIndex = tPart.terrainInfo.terrainPartIndex;
        // Part surface data is local, so the object is placed at the part's start position.
        destObject.transform.localPosition = tPart.terrainInfo.startPosition;
    }

}
