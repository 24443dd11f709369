/*
 * Reads and writes level settings, a splinemap, a generated spline terrain and start or end spline
 * pieces as XML files under Assets/Resources, driven by request flags set in the inspector. Each
 * Update handles the Load flags first and then the Save flags, calling the matching method once
 * and clearing its flag. Save methods build the XML through GetSaveReadyDocument and the
 * SetSaveElement overloads and write it with SaveFile, keeping unrelated sections of an existing
 * file. Load methods get a document from CreateDocument and copy values into the LevelHandler or
 * the EditorSplineTerrainHandler through the GetSaveElement and GetSaveAttribute overloads. They
 * then call TriggerLoadUpdate so scene handlers rebuild from the new data.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;

/// <summary>
/// Update also runs outside play mode, which is what lets the inspector flags in Save and Load act
/// on the scene while editing.
/// </summary>
[ExecuteInEditMode]
public class LevelExporter : MonoBehaviour {

    /// <summary>
    /// Receives the Common, MainPart, BeginPart, FirstPart, LastPart, RampPart, Background and
    /// Other settings when loading and supplies them when saving; it also gets a loaded spline
    /// terrain and the level-start flag when assigned.
    /// </summary>
    public LevelHandler levelHandler;
    /// <summary>
    /// Used only while loading a spline terrain, to rebuild the terrain and collider meshes of
    /// every loaded part, since the XML holds no mesh data.
    /// </summary>
    public TerrainGenerator generator;
    /// <summary>
    /// Owns the splinemap point list and the spline terrain that the spline methods edit; every
    /// spline method except LoadSplineTerrain logs a warning and stops when this is unassigned.
    /// </summary>
    public EditorSplineTerrainHandler editorSplineTerrainHandler;

    /// <summary>
    /// File names and spline piece index limits shared by all the save and load methods.
    /// </summary>
    public Options options = new Options();

    /// <summary>
    /// One-shot save requests, handled in ControlSaveFlags.
    /// </summary>
    public Save save = new Save();

    /// <summary>
    /// One-shot load requests, handled before the save requests in the same frame.
    /// </summary>
    public Load load = new Load();



    // Unity events:
    void Update() {
        // Loads run before saves, so when the same kind is both loaded and saved in one frame, the
        // freshly loaded data is what gets written back.
        ControlLoadFlags();
        ControlSaveFlags();
    }




    // Load methods:
    public void LoadRawLevel(XmlDocument xmlDoc = null) {
        // A passed document is used directly; otherwise the options.levelName resource is read,
        // and a missing resource ends the load with nothing changed.
        XmlDocument levelDoc = CreateDocument(options.levelName, xmlDoc);
        if(levelDoc == null) {
            return;
        }
        XmlElement levelRootElm = levelDoc.DocumentElement;

        // Without a RawLevel section nothing is read, not even the level-start flag, and no
        // handler is notified.
        XmlElement rawLevelElm = (levelRootElm.SelectSingleNode("RawLevel") as XmlElement);
        if(rawLevelElm == null) {
            Debug.LogWarning("LevelExporter.LoadRawLevel(): The RawLevelRootElement does't exists in the file " + options.levelName + ".xml. Level cant't be loaded.");
            return;
        }

        // The Common element must be present, because its child lookups below are made on it
        // directly; each absent attribute simply keeps the LevelHandler's current value.
        XmlElement common = (rawLevelElm.SelectSingleNode("Common") as XmlElement);
        GetSaveAttribute(ref levelHandler.Common.meshSegments, common, "meshSegments");
        GetSaveAttribute(ref levelHandler.Common.material, common, "material");
        GetSaveAttribute(ref levelHandler.Common.textureScale, common, "textureScale");
        GetSaveAttribute(ref levelHandler.Common.levelObjectsPrefab, common, "levelObjectsPrefab");
        GetSaveAttribute(ref levelHandler.Common.globalLevelName, common, "globalLevelName");
        GetSaveAttribute(ref levelHandler.Common.totalTime, common, "totalTime");
        
        // Unlike attributes, a present child element replaces the whole seed, dimension or stretch
        // value, so an attribute missing inside it ends up at the fresh default (zero for vector
        // components) rather than at the previous value.
        GetSaveElement(ref levelHandler.Common.terrainSeed, common.SelectSingleNode("TerrainSeed") as XmlElement);
        GetSaveElement(ref levelHandler.Common.meshDimension, common.SelectSingleNode("MeshDimension") as XmlElement);
        GetSaveElement(ref levelHandler.Common.hillStretch, common.SelectSingleNode("HillStretch") as XmlElement);
        GetSaveElement(ref levelHandler.Common.colliderDeltaPos, common.SelectSingleNode("ColliderDeltaPos") as XmlElement);
        
        XmlElement background = (common.SelectSingleNode("Background") as XmlElement);
        // The Background element is looked up inside Common, matching where SaveRawLevel writes
        // it, and its material follows the same name lookup as the level material.
        GetSaveAttribute(ref levelHandler.Common.background.material, background, "material");
        GetSaveAttribute(ref levelHandler.Common.background.textureScale, background, "textureScale");


        XmlElement mainPart = (rawLevelElm.SelectSingleNode("MainPart") as XmlElement);
        GetSaveAttribute(ref levelHandler.MainPart.lengthOfHillFadeIn, mainPart, "lengthOfHillFadeIn");
        GetSaveAttribute(ref levelHandler.MainPart.numberOfTerrainParts, mainPart, "numberOfTerrainParts");

        // The level-start flag sits as an attribute on the file's root element, shared with the
        // SplineTerrain section, so loading either section sets it.
        LoadTerrainLevelstartFlag(levelRootElm);

        Debug.Log("LevelExporter.LoadRawLevel(): Level '" + options.levelName + ".xml' successful loaded.");
        // Tells every active terrain handler to rebuild from the values just copied in.
        TriggerLoadUpdate();
    }

    /// <summary>
    /// Writes the RawLevel section into the options.levelName file; like every save method here it
    /// does nothing outside the editor, because it writes under the project's Assets folder.
    /// </summary>
    public void SaveRawLevel() {
        if(!Application.isEditor) {
            return;
        }

        XmlElement levelRootElm = null;
        XmlElement rawLevelElm = null;
        // An existing file keeps its other sections, such as SplineTerrain; only the old RawLevel
        // section is dropped and replaced by an empty one filled below.
        XmlDocument levelDoc = GetSaveReadyDocument(options.levelName, "TerrainLevel", "RawLevel", ref levelRootElm, ref rawLevelElm);

        XmlElement common = levelDoc.CreateElement("Common");
        rawLevelElm.AppendChild(common);
        SetSaveElement(levelDoc, common, "TerrainSeed", levelHandler.Common.terrainSeed);
        SetSaveElement(levelDoc, common, "MeshDimension", levelHandler.Common.meshDimension);
        SetSaveElement(levelDoc, common, "HillStretch", levelHandler.Common.hillStretch);
        SetSaveElement(levelDoc, common, "ColliderDeltaPos", levelHandler.Common.colliderDeltaPos);
      
        common.SetAttribute("meshSegments", "" + levelHandler.Common.meshSegments);
        // Materials and prefabs are stored by name and resolved on load through ResourceManager or
        // the Resources folder; the text "null" marks an unset reference.
        common.SetAttribute("material", "" + (levelHandler.Common.material == null ? "null" : levelHandler.Common.material.name));
        common.SetAttribute("textureScale", "" + levelHandler.Common.textureScale);
        common.SetAttribute("levelObjectsPrefab", "" + (levelHandler.Common.levelObjectsPrefab == null ? "null" : levelHandler.Common.levelObjectsPrefab.name));
        common.SetAttribute("globalLevelName", "" + levelHandler.Common.globalLevelName);
        common.SetAttribute("totalTime", "" + levelHandler.Common.totalTime);

        XmlElement background = levelDoc.CreateElement("Background");
        common.AppendChild(background);
        background.SetAttribute("material", "" + (levelHandler.Common.background.material == null ? "null" : levelHandler.Common.background.material.name));
        background.SetAttribute("textureScale", "" + levelHandler.Common.background.textureScale);

        XmlElement mainPart = levelDoc.CreateElement("MainPart");
        rawLevelElm.AppendChild(mainPart);
        mainPart.SetAttribute("numberOfTerrainParts", "" + levelHandler.MainPart.numberOfTerrainParts);
        mainPart.SetAttribute("lengthOfHillFadeIn", "" + levelHandler.MainPart.lengthOfHillFadeIn);

        // Records options.useSplineTerrainOnLevelstart on the root element, where LoadRawLevel and
        // LoadSplineTerrain read it back into the LevelHandler.
        SetTerrainLevelstartFlag(levelRootElm);

        // The written file is what Resources.Load later finds under the same name.
        SaveFile(levelDoc, options.levelName);
    }

    /// <summary>
    /// Reads the options.globalLevelName file into the LevelHandler's part settings; sections are
    /// found by name directly under the root, whatever the root element is called.
    /// </summary>
    public void LoadGlobalLevel(XmlDocument xmlDoc = null) {
        XmlDocument levelDoc = CreateDocument(options.globalLevelName, xmlDoc);
        if(levelDoc == null) {
            return;
        }
        XmlElement levelRootElm = levelDoc.DocumentElement;

        // A missing BeginPart, FirstPart, LastPart or RampPart section leaves those settings
        // unchanged, because GetSaveAttribute returns on a null element.
        XmlElement beginPart = (levelRootElm.SelectSingleNode("BeginPart") as XmlElement);
        GetSaveAttribute(ref levelHandler.BeginPart.downValue, beginPart, "downValue");


        XmlElement firstPart = (levelRootElm.SelectSingleNode("FirstPart") as XmlElement);
        GetSaveAttribute(ref levelHandler.FirstPart.numberOfTerrainParts, firstPart, "numberOfTerrainParts");
        GetSaveAttribute(ref levelHandler.FirstPart.lengthOfFlatBeginning, firstPart, "lengthOfFlatBeginning");
        GetSaveAttribute(ref levelHandler.FirstPart.lengthOfUpDirection, firstPart, "lengthOfUpDirection");
        GetSaveAttribute(ref levelHandler.FirstPart.isFlat, firstPart, "isFlat");
        GetSaveAttribute(ref levelHandler.FirstPart.upValue, firstPart, "upValue");


        XmlElement lastPart = (levelRootElm.SelectSingleNode("LastPart") as XmlElement);
        GetSaveAttribute(ref levelHandler.LastPart.numberOfTerrainParts, lastPart, "numberOfTerrainParts");
        GetSaveAttribute(ref levelHandler.LastPart.downHillAngle, lastPart, "downHillAngle");
        GetSaveAttribute(ref levelHandler.LastPart.hillStretchY, lastPart, "hillStretchY");
        GetSaveAttribute(ref levelHandler.LastPart.lengthOfHillStretchFade, lastPart, "lengthOfHillStretchFade");


        XmlElement rampPart = (levelRootElm.SelectSingleNode("RampPart") as XmlElement);
        GetSaveAttribute(ref levelHandler.RampPart.upValue, rampPart, "upValue");
        GetSaveAttribute(ref levelHandler.RampPart.lengthOfUpDirection, rampPart, "lengthOfUpDirection");
        GetSaveAttribute(ref levelHandler.RampPart.numberOfTerrainParts, rampPart, "numberOfTerrainParts");


        XmlElement background = (levelRootElm.SelectSingleNode("Background") as XmlElement);
        GetSaveAttribute(ref levelHandler.Background.meshSegments, background, "meshSegments");
        GetSaveAttribute(ref levelHandler.Background.startFadeSpeed, background, "startFadeSpeed");
        GetSaveAttribute(ref levelHandler.Background.endFadeSpeed, background, "endFadeSpeed");

        // The Background section must be present, because its child elements are looked up on it
        // directly.
        GetSaveElement(ref levelHandler.Background.terrainSeed, background.SelectSingleNode("TerrainSeed") as XmlElement);
        GetSaveElement(ref levelHandler.Background.meshDimension, background.SelectSingleNode("MeshDimension") as XmlElement);
        GetSaveElement(ref levelHandler.Background.hillStretch, background.SelectSingleNode("HillStretch") as XmlElement);
        GetSaveElement(ref levelHandler.Background.posOffset, background.SelectSingleNode("PosOffset") as XmlElement);
        GetSaveElement(ref levelHandler.Background.startPosOffset, background.SelectSingleNode("StartPosOffset") as XmlElement);
        GetSaveElement(ref levelHandler.Background.endPosOffset, background.SelectSingleNode("EndPosOffset") as XmlElement);


        XmlElement other = (levelRootElm.SelectSingleNode("Other") as XmlElement);
        // The Other section must be present for the same reason; its two positions are replaced
        // whole when their elements exist.
        GetSaveElement(ref levelHandler.Other.flyInPosition, other.SelectSingleNode("FlyInPosition") as XmlElement);
        GetSaveElement(ref levelHandler.Other.groundStartPosition, other.SelectSingleNode("GroundStartPosition") as XmlElement);

        Debug.Log("LevelExporter.LoadGlobalLevel(): Level '" + options.globalLevelName + ".xml' successful loaded.");
        TriggerLoadUpdate();
    }

    /// <summary>
    /// Unlike the other save methods this one starts from an empty document, so each save replaces
    /// the whole global level file.
    /// </summary>
    public void SaveGlobalLevel() {
        if(!Application.isEditor) {
            return;
        }

        XmlDocument levelDoc = new XmlDocument();
        XmlElement levelRootElm = levelDoc.CreateElement("GlobalLevel");
        levelDoc.AppendChild(levelDoc.CreateXmlDeclaration("1.0", null, null));
        levelDoc.AppendChild(levelRootElm);

        XmlElement beginPart = levelDoc.CreateElement("BeginPart");
        levelRootElm.AppendChild(beginPart);
        beginPart.SetAttribute("downValue", "" + levelHandler.BeginPart.downValue);

        XmlElement firstPart = levelDoc.CreateElement("FirstPart");
        levelRootElm.AppendChild(firstPart);
        firstPart.SetAttribute("numberOfTerrainParts", "" + levelHandler.FirstPart.numberOfTerrainParts);
        firstPart.SetAttribute("lengthOfFlatBeginning", "" + levelHandler.FirstPart.lengthOfFlatBeginning);
        firstPart.SetAttribute("lengthOfUpDirection", "" + levelHandler.FirstPart.lengthOfUpDirection);
        // A bool is written as "True" or "False", which Convert.ToBoolean accepts when loading.
        firstPart.SetAttribute("isFlat", "" + levelHandler.FirstPart.isFlat);
        firstPart.SetAttribute("upValue", "" + levelHandler.FirstPart.upValue);

        XmlElement lastPart = levelDoc.CreateElement("LastPart");
        levelRootElm.AppendChild(lastPart);
        lastPart.SetAttribute("numberOfTerrainParts", "" + levelHandler.LastPart.numberOfTerrainParts);
        lastPart.SetAttribute("downHillAngle", "" + levelHandler.LastPart.downHillAngle);
        lastPart.SetAttribute("hillStretchY", "" + levelHandler.LastPart.hillStretchY);
        lastPart.SetAttribute("lengthOfHillStretchFade", "" + levelHandler.LastPart.lengthOfHillStretchFade);

        XmlElement rampPart = levelDoc.CreateElement("RampPart");
        levelRootElm.AppendChild(rampPart);
        rampPart.SetAttribute("upValue", "" + levelHandler.RampPart.upValue);
        rampPart.SetAttribute("lengthOfUpDirection", "" + levelHandler.RampPart.lengthOfUpDirection);
        rampPart.SetAttribute("numberOfTerrainParts", "" + levelHandler.RampPart.numberOfTerrainParts);

        XmlElement background = levelDoc.CreateElement("Background");
        levelRootElm.AppendChild(background);
        // The seed and the vectors go in as child elements and the scalar settings as attributes,
        // matching how LoadGlobalLevel reads them.
        SetSaveElement(levelDoc, background, "TerrainSeed", levelHandler.Background.terrainSeed);
        SetSaveElement(levelDoc, background, "MeshDimension", levelHandler.Background.meshDimension);
        SetSaveElement(levelDoc, background, "HillStretch", levelHandler.Background.hillStretch);
        SetSaveElement(levelDoc, background, "PosOffset", levelHandler.Background.posOffset);
        SetSaveElement(levelDoc, background, "StartPosOffset", levelHandler.Background.startPosOffset);
        SetSaveElement(levelDoc, background, "EndPosOffset", levelHandler.Background.endPosOffset);
        background.SetAttribute("meshSegments", "" + levelHandler.Background.meshSegments);
        background.SetAttribute("startFadeSpeed", "" + levelHandler.Background.startFadeSpeed);
        background.SetAttribute("endFadeSpeed", "" + levelHandler.Background.endFadeSpeed);

        XmlElement other = levelDoc.CreateElement("Other");
        levelRootElm.AppendChild(other);
        SetSaveElement(levelDoc, other, "FlyInPosition", levelHandler.Other.flyInPosition);
        SetSaveElement(levelDoc, other, "GroundStartPosition", levelHandler.Other.groundStartPosition);

        SaveFile(levelDoc, options.globalLevelName);
    }

    /// <summary>
    /// Replaces the whole splinemap with the points stored in the Splinemap section of the
    /// options.splineFilename file.
    /// </summary>
    public void LoadSplinemap(XmlDocument xmlDoc = null) {
        if(editorSplineTerrainHandler == null) {
            Debug.LogWarning("LevelExporter.LoadSplinemap(): No EditorSplineTerrainHandler assigned. Splinemap can't be loaded.");
            return;
        }

        XmlDocument splineDoc = CreateDocument(options.splineFilename, xmlDoc);
        if(splineDoc == null) {
            return;
        }
        XmlElement splineRootElm = splineDoc.DocumentElement;

        XmlElement splinemapElm = (splineRootElm.SelectSingleNode("Splinemap") as XmlElement);
        
        if(splinemapElm == null) {
            Debug.LogWarning("LevelExporter.LoadSplinemap(): The SplinemapRootElement does't exist in the file " + options.splineFilename + ".xml. Splinemap cant't be loaded.");
            return;
        }

        // This is the handler's list itself, so the clearing and adding below change the splinemap
        // in place.
        List<BezierSpline.BezierSplinePoint> splinemapList = editorSplineTerrainHandler.Splinemap.m_points;

        // Every child node is counted, so a non-element child such as an XML comment adds a point
        // left at its constructor defaults.
        int childCount = splinemapElm.ChildNodes.Count;

        // Reset existing splinemap:
        splinemapList.Clear();
        
        for(int i = 0; i < childCount; i++) {
            BezierSpline.BezierSplinePoint splinePoint = new BezierSpline.BezierSplinePoint();
            GetSaveElement(ref splinePoint, splinemapElm.ChildNodes.Item(i) as XmlElement);
            splinemapList.Add(splinePoint);
        }

        Debug.Log("LevelExporter.LoadSplinemap(): Splinemap in '" + options.splineFilename + ".xml' successful loaded.");
        TriggerLoadUpdate();
    }

    /// <summary>
    /// Writes every current splinemap point, in list order, into a fresh Splinemap section of the
    /// options.splineFilename file, keeping the file's other sections such as the spline pieces.
    /// </summary>
    public void SaveSplinemap() {
        if(editorSplineTerrainHandler == null) {
            Debug.LogWarning("LevelExporter.SaveSplinemap(): No EditorSplineTerrainHandler assigned. Splinemap can't be saved.");
            return;
        }
        if(!Application.isEditor) {
            return;
        }

        XmlElement splineLevelRootElm = null;
        XmlElement splinemapElm = null;
        // The "TerrainLevel" root name is used only when the file does not exist yet; an existing
        // file keeps its own root.
        XmlDocument splineDoc = GetSaveReadyDocument(options.splineFilename, "TerrainLevel", "Splinemap", ref splineLevelRootElm, ref splinemapElm, true);


        List<BezierSpline.BezierSplinePoint> splinemapList = editorSplineTerrainHandler.Splinemap.m_points;

        for(int i = 0; i < splinemapList.Count; i++) {
            SetSaveElement(splineDoc, splinemapElm, "SplinePoint", splinemapList[i]);
        }

        SaveFile(splineDoc, options.splineFilename);
    }

    /// <summary>
    /// Reads the SplineTerrain section of the options.levelName file, hands the result to both
    /// handlers when they are assigned, and returns it; it returns null when the file or the
    /// section is missing.
    /// </summary>
    public TotalTerrain LoadSplineTerrain(XmlDocument xmlDoc = null) {
        XmlDocument levelDoc = CreateDocument(options.levelName, xmlDoc);
        if(levelDoc == null) {
            return null;
        }
        XmlElement levelRootElm = levelDoc.DocumentElement;

        // Read before the section check, so the level-start flag is applied even when the file has
        // no SplineTerrain section.
        LoadTerrainLevelstartFlag(levelRootElm);

        XmlElement splineTerrainElm = (levelRootElm.SelectSingleNode("SplineTerrain") as XmlElement);
       
        if(splineTerrainElm != null) {
            TotalTerrain splineTerrain = new TotalTerrain();
            // This call also rebuilds each part's meshes through the generator, which therefore
            // must be assigned.
            GetSaveElement(ref splineTerrain, splineTerrainElm);

            if(editorSplineTerrainHandler != null) {
                // Both handlers receive the same TotalTerrain instance.
                editorSplineTerrainHandler.SplineTerrain = splineTerrain;
            }

            if(levelHandler != null) {
                levelHandler.SplineTerrain = splineTerrain;
            }

            Debug.Log("LevelExporter.LoadSplineTerrain(): SplineTerran in '" + options.levelName + ".xml' successful loaded.");
            TriggerLoadUpdate();
            return splineTerrain;
        }

        Debug.LogWarning("LevelExporter.LoadSplineTerrain(): The SplineTerrainRootElement does't exists in the file " + options.levelName + ".xml. Terrain is null.");
        return null;
    }

    /// <summary>
    /// Saves the handler's spline terrain as the SplineTerrain section of the options.levelName
    /// file, generating one first when the handler has none.
    /// </summary>
    public void SaveSplineTerrain() {
        if(editorSplineTerrainHandler == null) {
            Debug.LogWarning("LevelExporter.SaveSplineTerrain(): No EditorSplineTerrainHandler assigned. Splinemap can't be saved.");
            return;
        }
        if(!Application.isEditor) {
            return;
        }

        XmlElement levelRootElm = null;
        XmlElement splineTerrainElm = null;
        // No empty section is created here, because the TotalTerrain overload of SetSaveElement
        // creates the SplineTerrain element itself; the old section is still removed.
        XmlDocument levelDoc = GetSaveReadyDocument(options.levelName, "TerrainLevel", "SplineTerrain", ref levelRootElm, ref splineTerrainElm, false);


        // If generation still leaves SplineTerrain null, nothing is written and the warning at the
        // end is logged.
        if(editorSplineTerrainHandler.SplineTerrain == null) {
            editorSplineTerrainHandler.ForceGenerateSplineTerrain();
        }

        if(editorSplineTerrainHandler.SplineTerrain != null) {
            SetSaveElement(levelDoc, levelRootElm, "SplineTerrain", editorSplineTerrainHandler.SplineTerrain);

            // Written only on a successful save, so the level-start flag and the terrain land in
            // the file together.
            SetTerrainLevelstartFlag(levelRootElm);

            SaveFile(levelDoc, options.levelName);

            // After writing, the handler's terrain is cleared, so the next save generates a new
            // one.
            editorSplineTerrainHandler.SplineTerrain = null;
            return;
        }


        Debug.LogWarning("LevelExporter.SaveSplineTerrain(): It was not possible to create a splineTerrain from the existing values. Please create a SplineTerrain by yourself at first.");
    }

    /// <summary>
    /// Puts the points stored in the StartSplinePiece section in front of the current splinemap
    /// without clearing it.
    /// </summary>
    public void LoadStartSplinePiece(XmlDocument xmlDoc = null) {
        if(editorSplineTerrainHandler == null) {
            Debug.LogWarning("LevelExporter.LoadStartSplinePiece(): No EditorSplineTerrainHandler assigned.");
            return;
        }

        XmlDocument splineDoc = CreateDocument(options.splineFilename, xmlDoc);
        if(splineDoc == null) {
            return;
        }
        XmlElement splineRootElm = splineDoc.DocumentElement;

        XmlElement startSplinePieceElm = (splineRootElm.SelectSingleNode("StartSplinePiece") as XmlElement);
        
        if(startSplinePieceElm == null) {
            Debug.LogWarning("LevelExporter.LoadStartSplinePiece(): The SplinePieceRootElement does't exist in the file " + options.splineFilename + ".xml.");
            return;
        }


        List<BezierSpline.BezierSplinePoint> splinemapList = editorSplineTerrainHandler.Splinemap.m_points;

        int childCount = startSplinePieceElm.ChildNodes.Count;

        List<BezierSpline.BezierSplinePoint> loadedPieceList = new List<BezierSpline.BezierSplinePoint>();
        
        for(int i = 0; i < childCount; i++) {
            BezierSpline.BezierSplinePoint splinePoint = new BezierSpline.BezierSplinePoint();
            GetSaveElement(ref splinePoint, startSplinePieceElm.ChildNodes.Item(i) as XmlElement);
            loadedPieceList.Add(splinePoint);
        }

        // Inserting at index 0 keeps the loaded points in their saved order ahead of the existing
        // points.
        splinemapList.InsertRange(0, loadedPieceList);

        // Remove standard first splinePoint, because it is overlapping by the loaded StartSplinePiece, but only if the startsplinepiece was saved with the EditorSplineTerrainHandler:
        if(loadedPieceList.Count > 0 && splinemapList.Count > loadedPieceList.Count && Vector3.Distance(splinemapList[loadedPieceList.Count].m_point, splinemapList[loadedPieceList.Count - 1].m_point) <= 0.5f) {
            splinemapList.RemoveAt(loadedPieceList.Count);
        }


        Debug.Log("LevelExporter.LoadStartSplinePiece(): SplinePiece in '" + options.splineFilename + ".xml' successful loaded.");
        TriggerLoadUpdate();
    }

    /// <summary>
    /// Appends the points stored in the EndSplinePiece section to the current splinemap, shifted
    /// along x to line up with the last terrain part of the editor terrain.
    /// </summary>
    public void LoadEndSplinePiece(XmlDocument xmlDoc = null) {
        if(editorSplineTerrainHandler == null) {
            Debug.LogWarning("LevelExporter.LoadEndSplinePiece(): No EditorSplineTerrainHandler assigned.");
            return;
        }

        XmlDocument splineDoc = CreateDocument(options.splineFilename, xmlDoc);
        if(splineDoc == null) {
            return;
        }
        XmlElement splineRootElm = splineDoc.DocumentElement;

        XmlElement endSplinePieceElm = (splineRootElm.SelectSingleNode("EndSplinePiece") as XmlElement);
        
        if(endSplinePieceElm == null) {
            Debug.LogWarning("LevelExporter.LoadEndSplinePiece(): The SplinePieceRootElement does't exist in the file " + options.splineFilename + ".xml.");
            return;
        }


        List<BezierSpline.BezierSplinePoint> splinemapList = editorSplineTerrainHandler.Splinemap.m_points;

        int childCount = endSplinePieceElm.ChildNodes.Count;

        List<BezierSpline.BezierSplinePoint> loadedPieceList = new List<BezierSpline.BezierSplinePoint>();

        // The editor terrain must have at least one part and that part at least two surface
        // points, since the last part and its second-to-last point are read directly.
        TotalTerrain totalTerrain = editorSplineTerrainHandler.editorTerrainHandler.TotalTerrain;
        List<Surfacepoint> surfacepoints = totalTerrain.terrainParts[totalTerrain.terrainParts.Length - 1].terrainInfo.surfacepoints;
        Vector3 startPosition = totalTerrain.terrainParts[totalTerrain.terrainParts.Length - 1].terrainInfo.startPosition;
        // The x of this second-to-last surface point, added to the part's start x, gives where the
        // piece's last point is placed.
        Vector3 endPosition2D = surfacepoints[surfacepoints.Count - 2].point;

        for(int i = 0; i < childCount; i++) {
            BezierSpline.BezierSplinePoint splinePoint = new BezierSpline.BezierSplinePoint();
            GetSaveElement(ref splinePoint, endSplinePieceElm.ChildNodes.Item(i) as XmlElement);
            loadedPieceList.Add(splinePoint);
        }


        // Sync new splinepointList:
        Vector3 loadedListLastPointPos = loadedPieceList.Count > 0 ? loadedPieceList[loadedPieceList.Count - 1].m_point : Vector3.zero;
        // Each point moves by startPosition.x + endPosition2D.x minus the piece's own last x, so
        // the last point lands on that sum and the others keep their spacing; with 100, 50 and a
        // last x of 20 every point moves by 130, turning x 5 into 135 and 20 into 150. y and z are
        // unchanged.
        for(int i = 0; i < loadedPieceList.Count; i++) {
            loadedPieceList[i].m_point.x += startPosition.x + endPosition2D.x - loadedListLastPointPos.x;
        }

        // Remove standard last splinePoint, because it is overlapping by the loaded EndSplinePiece:
        if(loadedPieceList.Count > 0 && splinemapList.Count > 0) {
            // Done only when the piece has points, so loading an empty piece leaves the splinemap
            // untouched.
            splinemapList.RemoveAt(splinemapList.Count - 1);
        }
        splinemapList.InsertRange(splinemapList.Count, loadedPieceList);


        Debug.Log("LevelExporter.LoadStartSplinePiece(): SplinePiece in '" + options.splineFilename + ".xml' successful loaded.");
        TriggerLoadUpdate();
    }

    /// <summary>
    /// Saves the first points of the splinemap, up to options.startSplinePieceEndsOnIndex, as the
    /// StartSplinePiece section of the options.splineFilename file.
    /// </summary>
    public void SaveStartSplinePiece() {
        if(editorSplineTerrainHandler == null) {
            Debug.LogWarning("LevelExporter.SaveStartSplinePiece(): No EditorSplineTerrainHandler assigned.");
            return;
        }
        if(!Application.isEditor) {
            return;
        }

        XmlElement splineLevelRootElm = null;
        XmlElement startSplinePieceElm = null;
        // "SplineLevel" names the root only for a new file; if SaveSplinemap created the file
        // first, its "TerrainLevel" root stays and both sections sit under it.
        XmlDocument splineDoc = GetSaveReadyDocument(options.splineFilename, "SplineLevel", "StartSplinePiece", ref splineLevelRootElm, ref startSplinePieceElm, true);


        List<BezierSpline.BezierSplinePoint> splinemapList = editorSplineTerrainHandler.Splinemap.m_points;

        // The end index is inclusive, so index 3 saves four points; points past the splinemap's
        // end are not saved.
        for(int i = 0; i <= options.startSplinePieceEndsOnIndex && i < splinemapList.Count; i++) {
            SetSaveElement(splineDoc, startSplinePieceElm, "SplinePoint", splinemapList[i]);
        }

        SaveFile(splineDoc, options.splineFilename);
    }

    /// <summary>
    /// Saves the splinemap points from options.endSplinePieceStartInIndex to the end as the
    /// EndSplinePiece section of the options.splineFilename file.
    /// </summary>
    public void SaveEndSplinePiece() {
        if(editorSplineTerrainHandler == null) {
            Debug.LogWarning("LevelExporter.SaveEndSplinePiece(): No EditorSplineTerrainHandler assigned.");
            return;
        }
        if(!Application.isEditor) {
            return;
        }

        XmlElement splineLevelRootElm = null;
        XmlElement endSplinePieceElm = null;
        XmlDocument splineDoc = GetSaveReadyDocument(options.splineFilename, "SplineLevel", "EndSplinePiece", ref splineLevelRootElm, ref endSplinePieceElm, true);


        List<BezierSpline.BezierSplinePoint> splinemapList = editorSplineTerrainHandler.Splinemap.m_points;

        // With the default start index 40 and 50 points, indices 40 to 49 are saved, ten points; a
        // start index at or past the count writes an empty section.
        for(int i = options.endSplinePieceStartInIndex; i < splinemapList.Count; i++) {
            SetSaveElement(splineDoc, endSplinePieceElm, "SplinePoint", splinemapList[i]);
        }

        SaveFile(splineDoc, options.splineFilename);
    }

    // Saving methods:
    private void SaveFile(XmlDocument document, string filename) {
        // The path is relative to the working directory, which in the editor is the project
        // folder; an existing file of that name is overwritten.
        document.Save("Assets/Resources/" + filename + ".xml");
        Debug.Log("LevelExporter.SaveLevel(): File successful saved as '" + filename + ".xml'");
    }

    /// <summary>
    /// Returns a document ready for one section to be written: the existing file with that section
    /// removed, or a new document with just the declaration and the root; the new empty section is
    /// only created when createSubRootElement is true.
    /// </summary>
    private XmlDocument GetSaveReadyDocument(string filename, string rootElmName, string subRootElmName, ref XmlElement destRootElm, ref XmlElement destSubRootElm, bool createSubRootElement = true) {
        XmlDocument document = new XmlDocument();
        // Keeps the loaded file from resolving external resources such as DTDs.
        document.XmlResolver = null;
        XmlElement rootElm = null;
        XmlElement subRootElm = null;

        // Search existing file where SaveFile writes it, as the imported asset may not hold the last save yet:
        string path = "Assets/Resources/" + filename + ".xml";
        if(!System.IO.File.Exists(path)) {
            // Create new file-root:
            document.AppendChild(document.CreateXmlDeclaration("1.0", null, null));
            rootElm = document.CreateElement(rootElmName);
            document.AppendChild(rootElm);
        }
        else {
            // The existing root is kept even when its name differs from rootElmName.
            document.Load(path);
            rootElm = document.DocumentElement;
        }

        // Search existing subroot-element and delete it.
        subRootElm = (rootElm.SelectSingleNode(subRootElmName) as XmlElement);
        // Only the first section with that name is removed.
        if(subRootElm != null) {
            rootElm.RemoveChild(subRootElm);
        }

        // Create new empty subroot-element:
        if(createSubRootElement) {
            // Appended last, so a rewritten section moves to the end of the root.
            subRootElm = document.CreateElement(subRootElmName);
            rootElm.AppendChild(subRootElm);
        }

        destRootElm = rootElm;
        destSubRootElm = subRootElm;
        return document;
    }

    /// <summary>
    /// A passed document is used as is, so callers can load from memory without a resource file.
    /// Returns null when the file is missing, and the callers then load nothing.
    /// </summary>
    private XmlDocument CreateDocument(string fileName, XmlDocument xmlDocument = null) {
        if(xmlDocument != null) {
            return xmlDocument;
        }

        // Resources.Load takes the name without the .xml extension and finds the file only once it
        // has been imported as a text asset.
        TextAsset asset = (TextAsset)Resources.Load(fileName, typeof(TextAsset));
        if(asset == null) {
            Debug.LogWarning("LevelExporter.CreateDocument(): Can't load file: " + fileName + ".xml.");
            return null;
        }

        XmlDocument document = new XmlDocument();
        document.XmlResolver = null;
        document.LoadXml(asset.text);
        return document;
    }

    /// <summary>
    /// The flag is written as "True" or "False" on the given root element.
    /// </summary>
    private void SetTerrainLevelstartFlag(XmlElement terrainLevelRootElm) {
        terrainLevelRootElm.SetAttribute("useSplineTerrainOnLevelstart", "" + options.useSplineTerrainOnLevelstart);
    }

    private void LoadTerrainLevelstartFlag(XmlElement terrainLevelRootElm) {
        if(levelHandler != null) {
            // Starts at false, so a file without the attribute turns the level-start spline
            // terrain off.
            bool useSplineTerrain = false;
            GetSaveAttribute(ref useSplineTerrain, terrainLevelRootElm, "useSplineTerrainOnLevelstart");
            levelHandler.UseSplineTerrainOnLevelstart = useSplineTerrain;
        }
    }

    /// <summary>
    /// Finds every active EditorTerrainHandler and EditorSplineTerrainHandler in the scene and
    /// calls OnLoading on each, all terrain handlers before any spline terrain handler.
    /// </summary>
    private void TriggerLoadUpdate() {
        EditorTerrainHandler[] activeEditorTerrainHandlers = FindObjectsOfType(typeof(EditorTerrainHandler)) as EditorTerrainHandler[];
        EditorSplineTerrainHandler[] activeEditorSplineTerrainHandlers = FindObjectsOfType(typeof(EditorSplineTerrainHandler)) as EditorSplineTerrainHandler[];
        int activeCount = activeEditorTerrainHandlers.Length;
        int activeSplineCount = activeEditorSplineTerrainHandlers.Length;

        for(int i = 0; i < activeCount; i++) {
            activeEditorTerrainHandlers[i].OnLoading();
        }
        for(int i = 0; i < activeSplineCount; i++) {
            activeEditorSplineTerrainHandlers[i].OnLoading();
        }
    }





    // Control save and load flags:
    private void ControlSaveFlags() {
        // Each request is handled once and cleared after its call, even when the call returned
        // early or wrote nothing; the order is raw level, global level, splinemap, spline terrain,
        // start piece, end piece.
        if(save.rawLevel) {
            SaveRawLevel();
            save.rawLevel = false;
        }
        if(save.globalLevel) {
            SaveGlobalLevel();
            save.globalLevel = false;
        }
        if(save.splinemap) {
            SaveSplinemap();
            save.splinemap = false;
        }
        if(save.splineTerrain) {
            SaveSplineTerrain();
            save.splineTerrain = false;
        }
        if(save.startSplinePiece) {
            SaveStartSplinePiece();
            save.startSplinePiece = false;
        }
        if(save.endSplinePiece) {
            SaveEndSplinePiece();
            save.endSplinePiece = false;
        }
    }

    /// <summary>
    /// Same one-shot handling as the save flags; passing null makes each load read its resource
    /// file.
    /// </summary>
    private void ControlLoadFlags() {
        if(load.rawLevel) {
            LoadRawLevel(null);
            load.rawLevel = false;
        }
        if(load.globalLevel) {
            LoadGlobalLevel(null);
            load.globalLevel = false;
        }
        if(load.splinemap) {
            LoadSplinemap(null);
            load.splinemap = false;
        }
        if(load.splineTerrain) {
            LoadSplineTerrain(null);
            load.splineTerrain = false;
        }
        if(load.startSplinePiece) {
            LoadStartSplinePiece(null);
            load.startSplinePiece = false;
        }
        if(load.endSplinePiece) {
            LoadEndSplinePiece(null);
            load.endSplinePiece = false;
        }
    }





    // Save methods:
    private XmlElement SetSaveElement(XmlDocument document, XmlElement parent, string elementName, Vector2 source) {
        // Writes a vector as an element with x and y attributes under parent and returns it; a
        // null document or parent, or a null or empty name, writes nothing and returns null.
        if(document == null || parent == null || elementName == null || elementName == string.Empty) {
            return null;
        }

        XmlElement element = document.CreateElement(elementName);
        parent.AppendChild(element);

        element.SetAttribute("x", "" + source.x);
        element.SetAttribute("y", "" + source.y);
        
        return element;
    }

    /// <summary>
    /// Same as the Vector2 overload with a z attribute added.
    /// </summary>
    private XmlElement SetSaveElement(XmlDocument document, XmlElement parent, string elementName, Vector3 source) {
        if(document == null || parent == null || elementName == null || elementName == string.Empty) {
            return null;
        }

        XmlElement element = document.CreateElement(elementName);
        parent.AppendChild(element);

        element.SetAttribute("x", "" + source.x);
        element.SetAttribute("y", "" + source.y);
        element.SetAttribute("z", "" + source.z);
        
        return element;
    }

    /// <summary>
    /// Writes the five seed fields as attributes; a null seed writes nothing.
    /// </summary>
    private XmlElement SetSaveElement(XmlDocument document, XmlElement parent, string elementName, RawLevel.TerrainSeed source) {
        if(document == null || parent == null || elementName == null || elementName == string.Empty || source == null) {
            return null;
        }

        XmlElement element = document.CreateElement(elementName);
        parent.AppendChild(element);

        element.SetAttribute("seed", "" + source.seed);
        element.SetAttribute("offset", "" + source.offset);
        element.SetAttribute("randomOnStart", "" + source.randomOnStart);
        element.SetAttribute("randomMinSeed", "" + source.randomMinSeed);
        element.SetAttribute("randomMaxSeed", "" + source.randomMaxSeed);
        
        return element;
    }

    /// <summary>
    /// Only the x and y of the point are written, together with zeroHeight; z is not stored.
    /// </summary>
    private XmlElement SetSaveElement(XmlDocument document, XmlElement parent, string elementName, Surfacepoint source) {
        if(document == null || parent == null || elementName == null || elementName == string.Empty || source == null) {
            return null;
        }

        XmlElement element = document.CreateElement(elementName);
        parent.AppendChild(element);

        element.SetAttribute("x", "" + source.point.x);
        element.SetAttribute("y", "" + source.point.y);
        element.SetAttribute("zeroHeight", "" + source.zeroHeight);
        
        return element;
    }

    /// <summary>
    /// Writes the six index and count fields of the intervals as attributes.
    /// </summary>
    private XmlElement SetSaveElement(XmlDocument document, XmlElement parent, string elementName, LevelHandler.TerrainKindIntervals source) {
        if(document == null || parent == null || elementName == null || elementName == string.Empty || source == null) {
            return null;
        }

        XmlElement element = document.CreateElement(elementName);
        parent.AppendChild(element);

        element.SetAttribute("beginIndex", "" + source.beginIndex);
        element.SetAttribute("firstIndex", "" + source.firstIndex);
        element.SetAttribute("mainIndex", "" + source.mainIndex);
        element.SetAttribute("lastIndex", "" + source.lastIndex);
        element.SetAttribute("rampIndex", "" + source.rampIndex);
        element.SetAttribute("totalCount", "" + source.totalCount);
        
        return element;
    }

    /// <summary>
    /// The three positions go in as child elements and the point type as its enum name, the form
    /// the load side matches by name.
    /// </summary>
    private XmlElement SetSaveElement(XmlDocument document, XmlElement parent, string elementName, BezierSpline.BezierSplinePoint source) {
        if(document == null || parent == null || elementName == null || elementName == string.Empty || source == null) {
            return null;
        }

        XmlElement element = document.CreateElement(elementName);
        parent.AppendChild(element);

        SetSaveElement(document, element, "Position", source.m_point);
        SetSaveElement(document, element, "PrevCtrl", source.m_prevctrl);
        SetSaveElement(document, element, "NextCtrl", source.m_nextctrl);
        element.SetAttribute("type", "" + source.m_type);
        
        return element;
    }

    /// <summary>
    /// Writes the terrain as an element holding isFlatBeginning, a KindIntervals child and a
    /// TerrainParts list; each part gets a TerrainInfo element and a Surfacepoints list, and no
    /// mesh data is written, since loading rebuilds meshes from the surface points.
    /// </summary>
    private XmlElement SetSaveElement(XmlDocument document, XmlElement parent, string elementName, TotalTerrain source) {
        if(document == null || parent == null || elementName == null || elementName == string.Empty || source == null) {
            return null;
        }


        XmlElement element = document.CreateElement(elementName);
        parent.AppendChild(element);
        
        element.SetAttribute("isFlatBeginning", "" + source.isFlatBeginning);
        SetSaveElement(document, element, "KindIntervals", source.kindIntervals);
        
        XmlElement terrainParts = document.CreateElement("TerrainParts");
        element.AppendChild(terrainParts);

        // Parts are written in array order, which the loader keeps as their array order.
        for(int i = 0; i < source.terrainParts.Length; i++) {
            TerrainPart part = source.terrainParts[i];
            List<Surfacepoint> surfacepoints = part.terrainInfo.surfacepoints;
            
            XmlElement partElm = document.CreateElement("TerrainPart");
            terrainParts.AppendChild(partElm);

            XmlElement partInfo = document.CreateElement("TerrainInfo");
            partElm.AppendChild(partInfo);

            partInfo.SetAttribute("terrainPartIndex", "" + part.terrainInfo.terrainPartIndex);
            partInfo.SetAttribute("terrainKind", "" + part.terrainInfo.terrainKind);
            partInfo.SetAttribute("terrainWidth", "" + part.terrainInfo.terrainWidth);
            SetSaveElement(document, partInfo, "StartPosition", part.terrainInfo.startPosition);
            SetSaveElement(document, partInfo, "EndPosition", part.terrainInfo.endPosition);

            XmlElement surfaces = document.CreateElement("Surfacepoints");
            partElm.AppendChild(surfaces);
            
            for(int s = 0; s < surfacepoints.Count; s++) {
                SetSaveElement(document, surfaces, "Surfacepoint", surfacepoints[s]);
            }
        }

        return element;
    }





    // Load methods:
    private void GetSaveElement(ref Vector2 dest, XmlElement element) {
        // An absent element leaves dest as it was; a present one resets dest to zero first, so a
        // missing x or y attribute reads as 0.
        if(element == null) {
            return;
        }

        dest = new Vector2();
        GetSaveAttribute(ref dest.x, element, "x");
        GetSaveAttribute(ref dest.y, element, "y");
    }

    /// <summary>
    /// Same rules as the Vector2 overload, with z added.
    /// </summary>
    private void GetSaveElement(ref Vector3 dest, XmlElement element) {
        if(element == null) {
            return;
        }

        dest = new Vector3();
        GetSaveAttribute(ref dest.x, element, "x");
        GetSaveAttribute(ref dest.y, element, "y");
        GetSaveAttribute(ref dest.z, element, "z");
    }

    /// <summary>
    /// A present element gives a new Surfacepoint whose point x, point y and zeroHeight are read;
    /// other fields keep the constructor's values.
    /// </summary>
    private void GetSaveElement(ref Surfacepoint dest, XmlElement element) {
        if(element == null) {
            return;
        }

        dest = new Surfacepoint();
        GetSaveAttribute(ref dest.point.x, element, "x");
        GetSaveAttribute(ref dest.point.y, element, "y");
        GetSaveAttribute(ref dest.zeroHeight, element, "zeroHeight");
    }

    /// <summary>
    /// A present element replaces the seed with a new one, so absent attributes take the new
    /// object's defaults rather than the earlier values.
    /// </summary>
    private void GetSaveElement(ref RawLevel.TerrainSeed dest, XmlElement element) {
        if(element == null) {
            return;
        }

        dest = new RawLevel.TerrainSeed();
        GetSaveAttribute(ref dest.seed, element, "seed");
        GetSaveAttribute(ref dest.offset, element, "offset");
        GetSaveAttribute(ref dest.randomOnStart, element, "randomOnStart");
        GetSaveAttribute(ref dest.randomMinSeed, element, "randomMinSeed");
        GetSaveAttribute(ref dest.randomMaxSeed, element, "randomMaxSeed");
    }

    /// <summary>
    /// Same replace-then-fill rule for the six interval fields.
    /// </summary>
    private void GetSaveElement(ref LevelHandler.TerrainKindIntervals dest, XmlElement element) {
        if(element == null) {
            return;
        }

        dest = new LevelHandler.TerrainKindIntervals();
        GetSaveAttribute(ref dest.beginIndex, element, "beginIndex");
        GetSaveAttribute(ref dest.firstIndex, element, "firstIndex");
        GetSaveAttribute(ref dest.mainIndex, element, "mainIndex");
        GetSaveAttribute(ref dest.lastIndex, element, "lastIndex");
        GetSaveAttribute(ref dest.rampIndex, element, "rampIndex");
        GetSaveAttribute(ref dest.totalCount, element, "totalCount");
    }

    /// <summary>
    /// A present element resets the point to zero vectors and the Bezier type before reading, so a
    /// missing Position, PrevCtrl, NextCtrl or type leaves those values.
    /// </summary>
    private void GetSaveElement(ref BezierSpline.BezierSplinePoint dest, XmlElement element) {
        if(element == null) {
            return;
        }

        // Reset var:
        dest = new BezierSpline.BezierSplinePoint(new Vector3(), new Vector3(), new Vector3(), BaseSpline.SplinePointType.Bezier);

        // Get each point element:
        GetSaveElement(ref dest.m_point, element.SelectSingleNode("Position") as XmlElement);
        GetSaveElement(ref dest.m_prevctrl, element.SelectSingleNode("PrevCtrl") as XmlElement);
        GetSaveElement(ref dest.m_nextctrl, element.SelectSingleNode("NextCtrl") as XmlElement);
        // The type is matched against the enum names, the form SetSaveElement writes.
        GetSaveAttribute(ref dest.m_type, element, "type");
    }

    /// <summary>
    /// Builds a fresh TotalTerrain and assigns it to dest only after every part is read and its
    /// meshes built, so dest is untouched if reading stops part way.
    /// </summary>
    private void GetSaveElement(ref TotalTerrain dest, XmlElement element) {
        if(element == null) {
            return;
        }

        // Set new Terrain:
        TotalTerrain terrain = new TotalTerrain();
        GetSaveAttribute(ref terrain.isFlatBeginning, element, "isFlatBeginning");
        GetSaveElement(ref terrain.kindIntervals, element.SelectSingleNode("KindIntervals") as XmlElement);

        // Get all terrainParts as childs of the TerrainParts Element:
        XmlElement terrainPartsElm = element.SelectSingleNode("TerrainParts") as XmlElement;
        // The TerrainParts element must exist; each of its child nodes becomes one part, in
        // document order.
        int terrainCount = terrainPartsElm.ChildNodes.Count;
        terrain.terrainParts = new TerrainPart[terrainCount];

        // Store the terrain parts:
        for(int t = 0; t < terrainCount; t++) {
            TerrainPart part = new TerrainPart();

            XmlElement partElm = terrainPartsElm.ChildNodes.Item(t) as XmlElement;
            // Each part needs Surfacepoints and TerrainInfo children, since both are used directly
            // below.
            XmlElement surfacesElm = partElm.SelectSingleNode("Surfacepoints") as XmlElement;
            int surfaceCount = surfacesElm.ChildNodes.Count;

            // Store TerrainInfo:
            XmlElement partInfo = partElm.SelectSingleNode("TerrainInfo") as XmlElement;
            // A missing attribute inside TerrainInfo keeps the new part's default.
            GetSaveAttribute(ref part.terrainInfo.terrainPartIndex, partInfo, "terrainPartIndex");
            GetSaveAttribute(ref part.terrainInfo.terrainKind, partInfo, "terrainKind");
            GetSaveAttribute(ref part.terrainInfo.terrainWidth, partInfo, "terrainWidth");
            GetSaveElement(ref part.terrainInfo.startPosition, partInfo.SelectSingleNode("StartPosition") as XmlElement);
            GetSaveElement(ref part.terrainInfo.endPosition, partInfo.SelectSingleNode("EndPosition") as XmlElement);

            // Store Surfaces of this TerrainPart:
            part.terrainInfo.surfacepoints = new List<Surfacepoint>();
            // Surface points are appended in document order into a fresh list.
            for(int s = 0; s < surfaceCount; s++) {
                Surfacepoint tmpSurfacepoint = new Surfacepoint();

                // Get each surfacepoint element:
                XmlElement surfaceElm = surfacesElm.ChildNodes.Item(s) as XmlElement;
                GetSaveElement(ref tmpSurfacepoint, surfaceElm);
                part.terrainInfo.surfacepoints.Add(tmpSurfacepoint);
            }

            // Update filled part:
            generator.GetTerrainMesh(ref part, false);
            // The meshes are rebuilt from the filled terrain info before the part is stored,
            // because the file holds only the surface points.
            generator.GetColliderMesh(ref part, true);

            // Store part:
            terrain.terrainParts[t] = part;
        }

        dest = terrain;
    }


    // Load methods for elements:
    private void GetSaveAttribute(ref float dest, XmlElement element, string attributeName) {
        // The GetSaveAttribute overloads share one rule: a null element or a missing attribute
        // leaves dest unchanged, so absent data keeps what was there before.
        if(element == null) {
            return;
        }
        XmlAttribute attribute = element.GetAttributeNode(attributeName);
        if(attribute == null) {
            return;
        }
        try {
            // The text is parsed as a double in the current culture and narrowed to float; text
            // that does not parse keeps the old value and logs a warning.
            dest = (float)Convert.ToDouble(attribute.Value);
        }
        catch(Exception) {
            Debug.LogWarning("TerrainLevel.GetSaveAttribute(): Invalid Attribute-Number " + attributeName + " in Element " + element.Name + ". Using default instead of this value.");
        }
    }

    /// <summary>
    /// The stored text "null" clears the reference; any other name is looked up first through a
    /// scene ResourceManager and then in the Resources folder, and a name found in neither leaves
    /// dest null with a warning.
    /// </summary>
    private void GetSaveAttribute(ref Material dest, XmlElement element, string attributeName) {
        if(element == null) {
            return;
        }
        XmlAttribute attribute = element.GetAttributeNode(attributeName);
        if(attribute == null) {
            return;
        }
        
        if(attribute.Value == "null") {
            dest = null;
            return;
        }

        ResourceManager resourceManager = (FindObjectOfType(typeof(ResourceManager)) as ResourceManager);
        if(resourceManager != null) {
            dest = resourceManager.GetMaterialByName(attribute.Value);
            if(dest != null) {
                return;
            }
        }
     
        dest = Resources.Load(attribute.Value, typeof(Material)) as Material;
        if(dest == null) {
            Debug.LogWarning("TerrainLevel.GetSaveAttribute(): Material with name '" + attributeName + "' wasn't found in ResourceFolder or ResourceManager. Using default instead of this value.");
        }
    }

    /// <summary>
    /// Same lookup order as for materials, using the ResourceManager's level objects and GameObject
    /// resources.
    /// </summary>
    private void GetSaveAttribute(ref GameObject dest, XmlElement element, string attributeName) {
        if(element == null) {
            return;
        }
        XmlAttribute attribute = element.GetAttributeNode(attributeName);
        if(attribute == null) {
            return;
        }

        if(attribute.Value == "null") {
            dest = null;
            return;
        }

        ResourceManager resourceManager = (FindObjectOfType(typeof(ResourceManager)) as ResourceManager);
        if(resourceManager != null) {
            dest = resourceManager.GetLevelObjectsByName(attribute.Value);
            if(dest != null) {
                return;
            }
        }
     
        dest = Resources.Load(attribute.Value, typeof(GameObject)) as GameObject;
        if(dest == null) {
            Debug.LogWarning("TerrainLevel.GetSaveAttribute(): LevelObjects with name '" + attributeName + "' wasn't found in ResourceFolder or ResourceManager. Using null instead of this value.");
        }
    }

    private void GetSaveAttribute(ref int dest, XmlElement element, string attributeName) {
        if(element == null) {
            return;
        }
        XmlAttribute attribute = element.GetAttributeNode(attributeName);
        if(attribute == null) {
            return;
        }
        try {
            // Parsed as a double and then cast, so a fractional value is cut toward zero: a stored
            // 2.7 becomes 2 and -2.7 becomes -2.
            dest = (int)Convert.ToDouble(attribute.Value);
        }
        catch(Exception) {
            Debug.LogWarning("TerrainLevel.GetSaveAttribute(): Invalid Attribute-Number " + attributeName + " in Element " + element.Name + ". Using default instead of this value.");
        }
    }

    private void GetSaveAttribute(ref bool dest, XmlElement element, string attributeName) {
        if(element == null) {
            return;
        }
        XmlAttribute attribute = element.GetAttributeNode(attributeName);
        if(attribute == null) {
            return;
        }
        try {
            // Convert.ToBoolean accepts "True" or "False" in any letter case, as the save methods
            // write them; other text keeps the old value with a warning.
            dest = Convert.ToBoolean(attribute.Value);
        }
        catch(Exception) {
            Debug.LogWarning("TerrainLevel.GetSaveAttribute(): Invalid Attribute-Boolean " + attributeName + " in Element " + element.Name + ". Using default instead of this value.");
        }
    }

    private void GetSaveAttribute(ref string dest, XmlElement element, string attributeName) {
        if(element == null) {
            return;
        }
        XmlAttribute attribute = element.GetAttributeNode(attributeName);
        if(attribute == null) {
            return;
        }
        else {
            // Any text, including an empty value, replaces dest.
            dest = attribute.Value;
        }
    }

    /// <summary>
    /// Reads a hex color from the element's "color" attribute; an absent, empty or wrongly sized
    /// string still sets dest, to a color with all four channels zero.
    /// </summary>
    private void GetSaveAttribute(ref Color dest, XmlElement element, string attributeName) {
        if(element == null) {
            return;
        }

        string colorString = string.Empty;
        Color color = new Color();

        // Read new value:
        GetSaveAttribute(ref colorString, element, "color");

        // Calculate value:
        if(colorString != string.Empty) {
            // Eight digits are read as AARRGGBB, each pair divided by 255: "80FF0000" gives alpha
            // 128/255, about 0.5, red 1, green 0 and blue 0.
            if(colorString.Length == 8) {
                color.a = Convert.ToInt32(colorString.Substring(0, 2), 16) / 255f;
                color.r = Convert.ToInt32(colorString.Substring(2, 2), 16) / 255f;
                color.g = Convert.ToInt32(colorString.Substring(4, 2), 16) / 255f;
                color.b = Convert.ToInt32(colorString.Substring(6, 2), 16) / 255f;
            }
            else if(colorString.Length == 6) {
                // Six digits are RRGGBB with alpha fixed at 1.
                color.a = 1f;
                color.r = Convert.ToInt32(colorString.Substring(0, 2), 16) / 255f;
                color.g = Convert.ToInt32(colorString.Substring(2, 2), 16) / 255f;
                color.b = Convert.ToInt32(colorString.Substring(4, 2), 16) / 255f;
            }
            else {
                Debug.LogWarning("TerrainLevel.GetSaveAttribute(): The colorString " + colorString + " is no valid value. It will be ignored.");
            }
        }

        // Set value:
        dest = color;
    }

    /// <summary>
    /// Matches the stored text against each enum name exactly, including letter case; no match
    /// keeps the old value and logs a warning.
    /// </summary>
    private void GetSaveAttribute(ref TerrainPart.TerrainKind dest, XmlElement element, string attributeName) {
        XmlAttribute attribute = element.GetAttributeNode(attributeName);
        if(attribute == null) {
            return;
        }

        foreach(TerrainPart.TerrainKind value in Enum.GetValues(typeof(TerrainPart.TerrainKind))) {
            if(attribute.Value == value.ToString()) {
                dest = value;
                return;
            }
        }

        Debug.LogWarning("LevelExporter.GetSaveAttribute(): Invalid Attribute-Value in " + attributeName + " of Element " + element.Name + ". No match was found. Using default instead of this value.");
    }

    /// <summary>
    /// Same exact name matching, for spline point types.
    /// </summary>
    private void GetSaveAttribute(ref BaseSpline.SplinePointType dest, XmlElement element, string attributeName) {
        XmlAttribute attribute = element.GetAttributeNode(attributeName);
        if(attribute == null) {
            return;
        }

        foreach(BaseSpline.SplinePointType value in Enum.GetValues(typeof(BaseSpline.SplinePointType))) {
            if(attribute.Value == value.ToString()) {
                dest = value;
                return;
            }
        }

        Debug.LogWarning("LevelExporter.GetSaveAttribute(): Invalid Attribute-Value in " + attributeName + " of Element " + element.Name + ". No match was found. Using default instead of this value.");
    }


    // Save and load flags:
    [System.Serializable]
    public class Options {
        /// <summary>
        /// File names without folder or extension; saves add ".xml" under Assets/Resources and
        /// loads pass them to Resources.Load as they are.
        /// </summary>
        public string levelName = "[NONE]";
        public string globalLevelName = "[NONE]";
        public string splineFilename = "[NONE]";
        /// <summary>
        /// Written to the level file's root on raw level and spline terrain saves.
        /// </summary>
        public bool useSplineTerrainOnLevelstart = true;
        /// <summary>
        /// Inclusive last index for SaveStartSplinePiece: the default 3 saves points 0 to 3.
        /// </summary>
        public int startSplinePieceEndsOnIndex = 3;
        /// <summary>
        /// First index saved by SaveEndSplinePiece; points from here to the end of the splinemap
        /// are written.
        /// </summary>
        public int endSplinePieceStartInIndex = 40;
    }

    /// <summary>
    /// Each field requests one save on the next Update and is reset to false right after that call.
    /// </summary>
    [System.Serializable]
    public class Save {
        public bool rawLevel = false;
        public bool globalLevel = false;
        public bool splinemap = false;
        public bool splineTerrain = false;
        public bool startSplinePiece = false;
        public bool endSplinePiece = false;
    }

    /// <summary>
    /// Each field requests one load on the next Update, from the resource files named in Options,
    /// and is reset afterwards.
    /// </summary>
    [System.Serializable]
    public class Load {
        public bool rawLevel = false;
        public bool globalLevel = false;
        public bool splinemap = false;
        public bool splineTerrain = false;
        public bool startSplinePiece = false;
        public bool endSplinePiece = false;
    }


}
