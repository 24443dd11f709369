// Stand-in for the Unity 4 engine's UnityEngine.Mesh: plain mesh data (arrays, CombineMeshes); nothing is
// uploaded or drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		private Vector3[] meshVertices = new Vector3[0];
		private int[] meshTriangles = new int[0];
		private Vector3[] meshNormals = new Vector3[0];
		private Vector2[] meshUv = new Vector2[0];
		private Vector4[] meshTangents = new Vector4[0];
		private Color[] meshColors = new Color[0];
		private bool dynamic;

		public Mesh()
		{
		}

		// Arrays are copied when set (as in Unity) and returned as held.
		public Vector3[] vertices
		{
			get { return meshVertices; }
			set { meshVertices = Copy(value); RecalculateBounds(); }
		}

		public int[] triangles
		{
			get { return meshTriangles; }
			// Indices are not checked against the vertex count or for a length that is a multiple
			// of 3; Unity reports an error for such triangles.
			set { meshTriangles = Copy(value); RecalculateBounds(); }
		}

		public Vector3[] normals { get { return meshNormals; } set { meshNormals = Copy(value); } }
		public Vector2[] uv { get { return meshUv; } set { meshUv = Copy(value); } }
		public Vector4[] tangents { get { return meshTangents; } set { meshTangents = Copy(value); } }
		public Color[] colors { get { return meshColors; } set { meshColors = Copy(value); } }
		public int vertexCount { get { return meshVertices.Length; } }

		public void Clear()
		{
			meshVertices = new Vector3[0];
			meshTriangles = new int[0];
			meshNormals = new Vector3[0];
			meshUv = new Vector2[0];
			meshTangents = new Vector4[0];
			meshColors = new Color[0];
		}

		public void MarkDynamic()
		{
			dynamic = true;
		}

		/// <summary>
		/// Does nothing, and the mesh has no bounds; Unity recomputes the bounding box from the
		/// vertices here.
		/// </summary>
		public void RecalculateBounds()
		{
		}

		public void CombineMeshes(CombineInstance[] combine)
		{
			CombineMeshes(combine, true, true);
		}

		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes)
		{
			CombineMeshes(combine, mergeSubMeshes, true);
		}

		// One mesh of all the given ones (sub-meshes are always merged): vertices and normals moved by
		// each instance's matrix, triangles offset; uv, tangents and colors kept where every part has them.
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			List<Vector3> v = new List<Vector3>();
			List<int> t = new List<int>();
			List<Vector3> n = new List<Vector3>();
			List<Vector2> u = new List<Vector2>();
			List<Vector4> tg = new List<Vector4>();
			List<Color> c = new List<Color>();
			bool allNormals = true, allUv = true, allTangents = true, allColors = true;
			foreach (CombineInstance instance in combine)
			{
				Mesh mesh = instance.mesh;
				if (mesh == null)
					continue;
				Matrix4x4 m = instance.transform;
				int offset = v.Count;
				foreach (Vector3 p in mesh.meshVertices)
					v.Add(useMatrices ? m.MultiplyPoint3x4(p) : p);
				foreach (int index in mesh.meshTriangles)
					t.Add(index + offset);
				int count = mesh.meshVertices.Length;
				allNormals &= mesh.meshNormals.Length == count;
				allUv &= mesh.meshUv.Length == count;
				allTangents &= mesh.meshTangents.Length == count;
				allColors &= mesh.meshColors.Length == count;
				if (allNormals)
				{
					foreach (Vector3 p in mesh.meshNormals)
						n.Add(useMatrices ? m.MultiplyVector(p).normalized : p);
				}
				if (allUv)
					u.AddRange(mesh.meshUv);
				if (allTangents)
					tg.AddRange(mesh.meshTangents);
				if (allColors)
					c.AddRange(mesh.meshColors);
			}
			Clear();
			meshVertices = v.ToArray();
			meshTriangles = t.ToArray();
			if (allNormals)
				meshNormals = n.ToArray();
			if (allUv)
				meshUv = u.ToArray();
			if (allTangents)
				meshTangents = tg.ToArray();
			if (allColors)
				meshColors = c.ToArray();
			RecalculateBounds();
		}

		private static T[] Copy<T>(T[] array)
		{
			return array == null ? new T[0] : (T[])array.Clone();
		}
	}
}
