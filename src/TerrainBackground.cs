/// <summary>
/// The background hills: a few consecutive terrain parts without colliders.
/// </summary>
public class TerrainBackground
{
	public TerrainPart[] terrainParts;
}
