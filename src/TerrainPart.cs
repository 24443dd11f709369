using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One generated piece of terrain: where it lies, its surface points and its meshes.
/// </summary>
public class TerrainPart
{
	public enum TerrainKind { begin, first, main, last, ramp }

	public class TerrainInfo
	{
		public int terrainPartIndex;
		public TerrainKind terrainKind;
		public float terrainWidth;
		public Vector3 startPosition;
		public Vector3 endPosition;
		public List<Surfacepoint> surfacepoints = new List<Surfacepoint>();
	}

	public TerrainInfo terrainInfo;
	public MeshInfo mesh;
	public MeshInfo colliderMesh;

	public TerrainPart()
	{
		terrainInfo = new TerrainInfo();
	}
}
