/// <summary>
/// A whole level's terrain: its parts in order and how they divide into kinds.
/// </summary>
public class TotalTerrain
{
	public TerrainPart[] terrainParts;
	public LevelHandler.TerrainKindIntervals kindIntervals;
	public bool isFlatBeginning;
	public MeshInfo totalColliderMesh;
}
