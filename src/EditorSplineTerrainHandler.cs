/*
 * Turns the terrain held by an EditorTerrainHandler into a Bezier spline, lets that spline be
 * smoothed and edited, and rebuilds terrain whose surface heights follow it, all in edit mode.
 * Inspector flags in Organize are polled every Update by ControlFlags, which runs the matching
 * step and then clears the flag. The usual chain is GenerateSplinePoints (optionally followed by
 * SmoothSplinePoints) to fill the spline, RasterizeSplinemap to sample it into rasteredSplinemap,
 * GenerateSplineTerrain to read heights from those samples, and CreateSplineTerrainInScene to
 * create one child object per part. Children of this GameObject are destroyed whenever the spline
 * terrain is recreated or removed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


[ExecuteInEditMode]
public class EditorSplineTerrainHandler : MonoBehaviour
{

    [Serializable]
    public class Options
    {
        /// <summary>
        /// When true, the generate flag also runs SmoothSplinePoints right after the spline points
        /// are built.
        /// </summary>
        public bool smoothOnGenerate = true;
        /// <summary>
        /// Arc length between samples in RasterizeSplinemap; it must be positive, or the sampling
        /// loop never reaches the spline's length.
        /// </summary>
        public float rasterSegmentWidth = 0.5f;
        /// <summary>
        /// Recursion depth at which ApproximateToPosition stops halving a segment; with 16, a
        /// segment is halved 15 times before the final midpoint is returned.
        /// </summary>
        public int approximateCount = 16;
    }

    /// <summary>
    /// Each field is a one-shot request: ControlFlags runs the action on the next Update and sets
    /// the field back to false.
    /// </summary>
    [Serializable]
    public class Organize
    {
        /// <summary>
        /// Builds the spline from the editor terrain's surface points.
        /// </summary>
        public bool generateFromEditorTerrainHandler = false;
        public bool smoothSplinemap = false;
        /// <summary>
        /// Not serialized, so it can only be raised from code; it resamples the spline without
        /// building any terrain.
        /// </summary>
        [NonSerialized] public bool rasterizeSplinemap = false;
        public bool generateSplineTerrain = false;
        public bool removeSplineTerrain = false;
    }

    /// <summary>
    /// Slope of a surface segment in GenerateSplinePoints; a flat segment counts as down.
    /// </summary>
    public enum Direction {up, down}

    public Options options = new Options();
    public Organize organize = new Organize();

    /// <summary>
    /// Source of the terrain that the spline is built from and whose part layout the spline terrain
    /// copies.
    /// </summary>
    public EditorTerrainHandler editorTerrainHandler;
    public TerrainGenerator generator;

    //
    private GameObject[] terrainObjects;
    /// <summary>
    /// Found or added on this GameObject by InitComponents; its spline is the one that gets edited
    /// and built.
    /// </summary>
    private BezierSplineComponent splineComp;
    /// <summary>
    /// Normally the same object as splineComp.Spline, because InitComponents points it at that
    /// spline every time it runs.
    /// </summary>
    private BezierSpline splinemap;
    /// <summary>
    /// Result of GenerateSplineTerrain; null after RemoveSplineTerrain.
    /// </summary>
    private TotalTerrain splineTerrain;
    //
    private List<Vector3> rasteredSplinemap = new List<Vector3>();
    //


    public TotalTerrain SplineTerrain
    {
        get { return (splineTerrain); }
        // A value set here is what OnLoading turns into scene objects.
        set { splineTerrain = value; }
    }

    public BezierSpline Splinemap
    {
        get { return (splinemap); }
        // A spline set here is copied into the component's spline by OnLoading; InitComponents
        // later points this field back at the component's spline.
        set { splinemap = value; }
    }



    //
    // --------------------------------------------------
    void Start()
    {
        // Removes any children left under this object and drops splineTerrain, so spline terrain
        // only comes back through OnLoading or the generate flag.
        InitComponents();
        RemoveSplineTerrain();
    }
    // -----------------------------
    void Update()
    {
        ControlFlags();
    }



    // -----------------------------
    public void OnLoading()
    {
        if (splinemap != null)
        {
            // The point list is copied into the component's spline before InitComponents runs
            // below, because InitComponents repoints splinemap to that spline.
            splineComp.Spline.m_points = splinemap.m_points;
            splineComp.Spline.Build();
        }

        if (splineTerrain != null)
        {
            InitComponents();
            // Only scene objects are rebuilt here; the stored splineTerrain is used as it is,
            // without regenerating it from the spline.
            CreateSplineTerrainInScene();
        }
    }


    //
    // -----------------------------
    public void ForceGenerateSplineTerrain()
    {
        // Builds splineTerrain from the current spline but creates no scene objects, since
        // CreateSplineTerrainInScene is not called.
        InitComponents();
        RasterizeSplinemap();
        GenerateSplineTerrain();
    }


    //
    // ---------------------------------------
    private void RasterizeSplinemap()
    {
        // Samples are taken by arc length. Example: with length 2 and width 0.5, positions at 0,
        // 0.5, 1 and 1.5 are added, then sum reaches 2 and the loop stops; the end point is
        // appended afterwards.
        rasteredSplinemap.Clear();

        BaseSpline.SplineIterator itr = splinemap.GetIterator();
        float overallLength = splinemap.Length;
        float sum = 0.0f;
        // The do-while loop samples at least the start position, even for a zero-length spline.
        do
        {
            rasteredSplinemap.Add(itr.GetPosition());
            sum = sum + options.rasterSegmentWidth;
            itr.Iterate(options.rasterSegmentWidth);
        } while (sum < overallLength);

        // push back last position
        BaseSpline.SplineIterator ritr = splinemap.GetReverseIterator();
        // The reverse iterator starts at the spline's end, so this adds the exact end point, which
        // the fixed-step loop usually stops short of.
        rasteredSplinemap.Add(ritr.GetPosition());

    }


    //
    // ------------------------------------------
    private void GenerateSplineTerrain()
    {
        // Copies the editor terrain part by part and changes only the heights of the surface
        // points.
        TotalTerrain terr = editorTerrainHandler.TotalTerrain;

        if (generator == null)
        {
            Debug.LogWarning("EditorSplineTerrainHandler.GenerateSplineTerrain(): TerrainGenerator isn't assigned.");
            return;
        }
        
        TotalTerrain tTerrain = new TotalTerrain();
        tTerrain.terrainParts = new TerrainPart[terr.terrainParts.Length];
        for (int a = 0; a < terr.terrainParts.Length; a++)
        {
            TerrainPart tPart = new TerrainPart();
            TerrainPart oPart = terr.terrainParts[a];
            List<Surfacepoint> oSurfacepoints = oPart.terrainInfo.surfacepoints;
            List<Surfacepoint> tSurfacepoints = new List<Surfacepoint>();
            tPart.terrainInfo.endPosition = oPart.terrainInfo.endPosition;
            tPart.terrainInfo.startPosition = oPart.terrainInfo.startPosition;
            tPart.terrainInfo.terrainKind = oPart.terrainInfo.terrainKind;
            tPart.terrainInfo.terrainPartIndex = oPart.terrainInfo.terrainPartIndex;
            tPart.terrainInfo.terrainWidth = oPart.terrainInfo.terrainWidth;
            for (int b = 0; b < oSurfacepoints.Count; b++)
            {
                Surfacepoint tSurfacepoint = new Surfacepoint();
                Surfacepoint oSurfacepoint = oSurfacepoints[b];
                bool isOutOfRange = false;
                tSurfacepoint.zeroHeight = oSurfacepoint.zeroHeight;
                tSurfacepoint.point = new Vector2(oSurfacepoint.point.x, 0.0f);
                // Surface x is local to the part, so the part's start x is added to look up the
                // world x among the samples; the sample's y is stored as the point's height.
                tSurfacepoint.point.y = GetPositionOnRasteredSplinemap(tPart.terrainInfo.startPosition.x + tSurfacepoint.point.x, ref isOutOfRange).y;
                // Points past the last sample keep their original height; points before the first
                // sample take the first sample's height.
                if (isOutOfRange == true)
                    tSurfacepoint.point.y = oSurfacepoint.point.y;
                tSurfacepoints.Add(tSurfacepoint);
            }
            tPart.terrainInfo.surfacepoints = tSurfacepoints;
            // Render and collider meshes are built from the new surface points before the part is
            // stored.
            generator.GetTerrainMesh(ref tPart, false);
            generator.GetColliderMesh(ref tPart, true);
            tTerrain.terrainParts[a] = tPart;
        }
        // isFlatBeginning and kindIntervals are taken from the editor terrain;
        // kindIntervals.totalCount later decides how many scene objects are created.
        tTerrain.isFlatBeginning = terr.isFlatBeginning;
        tTerrain.kindIntervals = terr.kindIntervals;

        splineTerrain = tTerrain;
    }


    // ---------------------------------------
    private Vector3 GetPositionOnRasteredSplinemap(float posX, ref bool isOutOfRange)
    {
        // Finds the first sample whose x is at least posX and pairs it with the sample before it,
        // which relies on sample x rising along the list. Example: with samples at x 0, 0.5 and 1
        // and posX 0.7, prev is 1 and next is 2.
        int prevIndex = -1;
        Vector3 prevPoint = new Vector3();

        int nextIndex = -1;
        Vector3 nextPoint = new Vector3();

        for (int a = 0; a < rasteredSplinemap.Count; a++)
        {
            if (rasteredSplinemap[a].x >= posX)
            {
                nextIndex = a;
                // When the first sample already reaches posX, both indices are 0 and that sample
                // is returned directly.
                prevIndex = nextIndex <= 0 ? a : a - 1;
                prevPoint = rasteredSplinemap[prevIndex];
                nextPoint = rasteredSplinemap[nextIndex];
                break;
            }
        }

        // Reached only when every sample lies left of posX; the caller then ignores the returned
        // zero vector because isOutOfRange is set.
        if (prevIndex < 0 || nextIndex < 0)
        {
            isOutOfRange = true;
            return (new Vector3(0.0f, 0.0f, 0.0f));
        }

        // isOutOfRange is left untouched here, so it keeps the caller's false.
        if (prevIndex == nextIndex)
        {
            return (prevPoint);
        }


        isOutOfRange = false;
        
        // Depth starts at 1, so the stop test in ApproximateToPosition counts this first midpoint.
        return (ApproximateToPosition(prevPoint, nextPoint, posX, 1, false));
    }

    // ---------------------------------------
    private Vector3 ApproximateToPosition(Vector3 prevPoint, Vector3 nextPoint, float toPosX, int recursionDepth, bool debug)
    {
        // Bisects the straight segment by x, so the result converges on the linear interpolation
        // of prev and next at toPosX. With approximateCount 16 the segment is halved 15 times, and
        // a 0.5 wide segment ends within 0.5/2^16 of toPosX in x.
        Vector3 centerPoint = prevPoint + (nextPoint - prevPoint) * 0.5f;
        if (debug == true)
            Debug.Log(centerPoint);
        // A count of 1 or less returns the plain midpoint of the segment.
        if (recursionDepth >= options.approximateCount)
            return (centerPoint);

        // A tie on x goes to the upper half.
        if (toPosX >= centerPoint.x)
            return (ApproximateToPosition(centerPoint, nextPoint, toPosX, recursionDepth + 1, debug));
        return (ApproximateToPosition(prevPoint, centerPoint, toPosX, recursionDepth + 1, debug));

    }



    // -----------------------------
    private void SmoothSplinePoints()
    {

        if (splinemap == null)
        {
            Debug.LogWarning("EditorSplineTerrainHandler.SmoothSplinePoints(): There is no Splinemap that can be smoothed. Generate a new Splinemap at first.");    
            return;
        }

        List<BezierSpline.BezierSplinePoint> points = splinemap.m_points;
        int pCount = points.Count;
        // Only interior points are adjusted, since the first and last points have one neighbour
        // each.
        for (int a = 0; a < pCount; a++)
        {
            if (a == 0 || a == splinemap.m_points.Count - 1)
                continue;
            Vector3 point = points[a].m_point;

            // Handles are stored as offsets from the point, so prev and next are the handle ends
            // in world space.
            Vector3 prevRaw = points[a].m_prevctrl;
            Vector3 prev = point + prevRaw;
            Vector3 nextRaw = points[a].m_nextctrl;
            Vector3 next = point + nextRaw;


            Vector3 prevPoint = splinemap.m_points[a - 1].m_point;
            Vector3 prevV = prevPoint - point;
            Vector3 nextPoint = splinemap.m_points[a + 1].m_point;
            Vector3 nextV = nextPoint - point;

            Vector3 prevMidpoint = point + prevV * 0.5f;
            Vector3 nextMidpoint = point + nextV * 0.5f;

            // Triggers when either handle end reaches at least halfway toward its neighbour in x.
            if (prev.x <= prevMidpoint.x || next.x >= nextMidpoint.x)
            {
                    Vector3 closerHandle = new Vector3();
                    Vector3 closerMidpoint = new Vector3();
                    // The nearer neighbour decides the scale; for the previous neighbour, both
                    // handle and midpoint are mirrored through the point so the ratio is taken on
                    // the same side.
                    if (prevV.sqrMagnitude < nextV.sqrMagnitude)
                    {
                        closerHandle = -prevRaw;
                        closerMidpoint = point - prevV * 0.5f;
                    }
                    else
                    {
                        closerHandle = nextRaw;
                        closerMidpoint = nextMidpoint;
                    }
                    Vector3 toCloserMidpoint = closerMidpoint - point;
                    // Example: with point (0,0), previous neighbour (-2,1), next (4,0) and prevRaw
                    // (-1.5,0), the previous side is nearer, handle x is 1.5 and midpoint x is 1,
                    // so the scale is 0.667 and prevRaw becomes (-1,0), ending at the midpoint's
                    // x.
                    float handleScale = toCloserMidpoint.x / closerHandle.x;
                    // Both handles are scaled by the same factor, keeping their directions and
                    // length ratio; a scale of 1 or more leaves them unchanged.
                    if (handleScale < 1)
                    {
                        points[a].m_prevctrl = prevRaw * handleScale;
                        points[a].m_nextctrl = nextRaw * handleScale;
                    }
            }

        }

        // Rebuilds the spline so the shortened handles take effect.
        splinemap.Build();
    }


    // -----------------------------
    private void GenerateSplinePoints()
    {
        if (generator == null)
        {
            Debug.LogWarning("EditorSplineTerrainHandler.GenerateSplinePoints(): TerrainGenerator isn't assigned.");
            return;
        }

        // Reuses the component's spline and clears it, so earlier points and edits are lost.
        splinemap = splineComp.Spline;
        splinemap.RemoveAllPoints();

        TotalTerrain terrain = editorTerrainHandler.TotalTerrain;

        // lastDir starts as down and lastPoint at the origin, so the first surface point is added
        // only if it rises or lies at least hillStretch.x to the right of x 0.
        Direction lastDir = Direction.down;
        Vector2 lastPoint = new Vector2();

        for (int a = 0; a < terrain.terrainParts.Length; a++)
        {
            TerrainPart tPart = terrain.terrainParts[a];
            List<Surfacepoint> surfacepoints = tPart.terrainInfo.surfacepoints;
            // Starts at index 1 and stops four short of the end, which skips the first and the
            // last three surface points of every part.
            for (int b = 1; b < surfacepoints.Count - 3; b++)
            {
                Vector3 point = tPart.terrainInfo.startPosition + new Vector3(surfacepoints[b].point.x, surfacepoints[b].point.y, 0.0f);
                Vector2 direction = surfacepoints[b + 1].point - surfacepoints[b].point;
                Direction tDir = Direction.down;
                float diffPrevX = point.x - lastPoint.x;
                if (direction.y > 0.0f)
                    tDir = Direction.up;
                else if (direction.y < 0.0f)
                    tDir = Direction.down;
                // A point is added where the slope turns between up and down, or once the x
                // distance from the last added point reaches hillStretch.x, which limits the gap
                // between points on long, even slopes.
                if (lastDir != tDir || diffPrevX >= generator.levelHandler.Common.hillStretch.x)
                {
                    splinemap.AppendPoint(point, BaseSpline.SplinePointType.Smooth);
                    lastDir = tDir;
                    lastPoint = point;
                }
            }
        }

        // The end point is the second-to-last surface point of the part at
        // kindIntervals.totalCount - 1, so that count must match the number of parts.
        TerrainPart lastPart = terrain.terrainParts[terrain.kindIntervals.totalCount - 1];
        List<Surfacepoint> lastPoints = lastPart.terrainInfo.surfacepoints;
        Vector2 lLastPoint = lastPoints[lastPoints.Count - 2].point;
        Vector3 lastLastPoint = lastPart.terrainInfo.startPosition + new Vector3(lLastPoint.x, lLastPoint.y, 0.0f);
        splinemap.AppendPoint(lastLastPoint, BaseSpline.SplinePointType.Smooth);

        // Build runs while every point is still Smooth; the switch to Bezier below comes after it,
        // and no Build follows here.
        splinemap.Build();

        for (int a = 0; a < splinemap.m_points.Count; a++)
        {
            splinemap.m_points[a].m_type = BaseSpline.SplinePointType.Bezier;
        }

    }


    // ---------------------------------------
    private void InitComponents()
    {
        // An existing BezierSplineComponent on this GameObject is reused before one is added, so
        // repeated calls do not stack components.
        if (splineComp == null)
        {
            BezierSplineComponent existingComponent = gameObject.GetComponent<BezierSplineComponent>();
            if (existingComponent != null)
                splineComp = existingComponent;
            else
                splineComp = gameObject.AddComponent<BezierSplineComponent>();
        }

        // Runs even when splineComp was already set, so any spline assigned through Splinemap is
        // replaced by the component's spline.
        splinemap = splineComp.Spline;
    }

    
    // ---------------------------------------
    private void ControlFlags()
    {
        // Within one frame the flags run in this order: generate, smooth, rasterize, build
        // terrain, remove. With both build and remove set, the new terrain is created and then
        // removed in the same frame.
        if (organize.generateFromEditorTerrainHandler == true)
        {
            InitComponents();
            GenerateSplinePoints();
            if (options.smoothOnGenerate == true)
                SmoothSplinePoints();
            
            // Flags are cleared after their action even when that action returned early with a
            // warning.
            organize.generateFromEditorTerrainHandler = false;
        }

        if (organize.smoothSplinemap == true)
        {
            InitComponents(); 
            SmoothSplinePoints();
            organize.smoothSplinemap = false;
        }

        if (organize.rasterizeSplinemap == true)
        {   
            InitComponents();
            RasterizeSplinemap();
            organize.rasterizeSplinemap = false;
        }

        if (organize.generateSplineTerrain == true)
        {
            InitComponents();
            // Rasterizing first makes the height lookups use the current spline.
            RasterizeSplinemap();
            GenerateSplineTerrain();
            // GenerateSplineTerrain changes nothing when generator is null, and the scene step
            // reads generator fields, so that step is skipped then.
            if (generator != null)
                CreateSplineTerrainInScene();
            organize.generateSplineTerrain = false;
        }

        if (organize.removeSplineTerrain == true)
        {
            RemoveSplineTerrain();
            organize.removeSplineTerrain = false;
        }
    }


    // ------------------------------
    private void CreateSplineTerrainInScene()
    {
        // Every child of this GameObject is destroyed, not only the ones made here;
        // DestroyImmediate is used because Destroy is not allowed in edit mode.
        GameObject[] childs = Global.GetChilds(gameObject);
        for (int a = 0; a < childs.Length; a++)
            DestroyImmediate(childs[a]);

        // One object per part, named Terrain_1 upward; the count comes from
        // kindIntervals.totalCount, not from the length of terrainParts.
        int terrainCount = splineTerrain.kindIntervals.totalCount;
        terrainObjects = new GameObject[terrainCount];

        for (int a = 0; a < terrainCount; a++)
        {
            terrainObjects[a] = Global.CreateEmptyGameObject(gameObject, "Terrain_" + (a + 1).ToString());
            SceneTerrainPart sceneTerrainPart = terrainObjects[a].AddComponent<SceneTerrainPart>();
            terrainObjects[a].AddComponent<MeshFilter>();
            MeshRenderer terrainRenderer = terrainObjects[a].AddComponent<MeshRenderer>();
            MeshCollider terrainCollider = terrainObjects[a].AddComponent<MeshCollider>();
            sceneTerrainPart.sceneTerrainIndex = a;
            terrainRenderer.material = generator.levelHandler.Common.material;
            terrainCollider.material = generator.terrainPhysicMaterial;

            // Passing true assigns the generated meshes directly instead of copying their data.
            AttachNewTerrainPart(terrainObjects[a], a, true);
        }

        // Frees the meshes of destroyed children that nothing references any more.
        Resources.UnloadUnusedAssets();
    }

    // ----------------------------------------
    private void RemoveSplineTerrain()
    {
        // Destroy old childs
        GameObject[] childs = Global.GetChilds(gameObject);
        for (int a = 0; a < childs.Length; a++)
            DestroyImmediate(childs[a]);

        splineTerrain = null;
        Resources.UnloadUnusedAssets();
    }


    // ---------------------------------
    private void AttachNewTerrainPart(GameObject destObject, int terrainPartIndex, bool withMesh = false)
    {
        // With withMesh true, the part's own Mesh objects are assigned; with false, the mesh
        // already on the filter and collider is cleared and refilled, so one must already be
        // there. This file only passes true.
        MeshFilter terrainMesh = destObject.GetComponent<MeshFilter>();
        MeshCollider terrainCollider = destObject.GetComponent<MeshCollider>();
        SceneTerrainPart sceneTerrainPart = destObject.GetComponent<SceneTerrainPart>();

        TerrainPart tPart = splineTerrain.terrainParts[terrainPartIndex];
        
        if (withMesh == false)
        {
            Mesh existingMesh = terrainMesh.sharedMesh;
            terrainMesh.sharedMesh = null;
            // Clear comes before the new arrays, so old triangle indices are never checked against
            // a shorter vertex array.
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
            // The collider mesh is detached and reassigned so MeshCollider rebuilds its shape from
            // the new data.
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
        //
        sceneTerrainPart.terrainPartIndex = tPart.terrainInfo.terrainPartIndex;
        // Surface point coordinates are local to the part, so the object is placed at the part's
        // start position.
        destObject.transform.localPosition = tPart.terrainInfo.startPosition;
    }
}
