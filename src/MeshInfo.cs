using UnityEngine;

/// <summary>
/// A generated mesh and the arrays it was built from.
/// </summary>
public class MeshInfo
{
	public Mesh mesh;
	public Vector3[] vertices;
	public int[] triangles;
	public Vector3[] normals;
	public Vector2[] uvs;
	public Vector4[] tangents;
}
