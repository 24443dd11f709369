// Stand-in for the Unity 4 engine's UnityEngine.MeshCollider: the triangles of sharedMesh in world space
// (through the transform's localToWorldMatrix). Triangles are one-sided as in Unity: the front side is the
// one the clockwise winding faces (normal = Cross(b - a, c - a)).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MeshCollider : Collider
	{
		private Mesh m_SharedMesh;

		// World-space copy of the mesh, rebuilt when the mesh, its arrays or the transform change.
		[NonSerialized] private Mesh cachedMesh;
		[NonSerialized] private Vector3[] cachedSourceVertices;
		[NonSerialized] private int[] cachedSourceTriangles;
		[NonSerialized] private Vector3[] localVertices;
		[NonSerialized] private int[] triangles;
		[NonSerialized] private Matrix4x4 cachedMatrix;
		[NonSerialized] private Vector3[] worldVertices;
		[NonSerialized] private float[] triangleBoxes;
		[NonSerialized] private Bounds worldBounds;

		public Mesh sharedMesh
		{
			get { return m_SharedMesh; }
			// The setter only stores the mesh. UpdateCache builds the world-space copy later, on
			// first use, and also picks up later edits of the same mesh's arrays. Unity instead
			// bakes the collision mesh when sharedMesh is assigned and ignores later edits until
			// the mesh is assigned again.
			set { m_SharedMesh = value; }
		}

		private static bool SameContent<T>(T[] a, T[] b)
		{
			if (a == null || b == null)
				return a == b;
			if (a.Length != b.Length)
				return false;
			for (int i = 0; i < a.Length; i++)
				if (!a[i].Equals(b[i]))
					return false;
			return true;
		}

		// False when there is no mesh (or no triangle).
		private bool UpdateCache()
		{
			Mesh mesh = m_SharedMesh;
			if (mesh == null)
			{
				cachedMesh = null;
				return false;
			}
			Vector3[] verts = mesh.vertices;
			int[] tris = mesh.triangles;
			Matrix4x4 matrix = transform.localToWorldMatrix;
			bool same = ReferenceEquals(mesh, cachedMesh) && matrix == cachedMatrix
				&& (ReferenceEquals(verts, cachedSourceVertices) || SameContent(verts, localVertices))
				&& (ReferenceEquals(tris, cachedSourceTriangles) || SameContent(tris, triangles));
			cachedSourceVertices = verts;
			cachedSourceTriangles = tris;
			if (same)
				return triangles != null && triangles.Length >= 3;

			cachedMesh = mesh;
			cachedMatrix = matrix;
			localVertices = verts == null ? new Vector3[0] : (Vector3[])verts.Clone();
			triangles = tris == null ? new int[0] : (int[])tris.Clone();
			for (int i = 0; i < triangles.Length; i++)
				if (triangles[i] < 0 || triangles[i] >= localVertices.Length)
				{
					triangles = new int[0];
					break;
				}
			worldVertices = new Vector3[localVertices.Length];
			for (int i = 0; i < localVertices.Length; i++)
				worldVertices[i] = matrix.MultiplyPoint3x4(localVertices[i]);
			worldBounds = new Bounds(localVertices.Length > 0 ? worldVertices[0] : transform.position, Vector3.zero);
			for (int i = 0; i < worldVertices.Length; i++)
				worldBounds.Encapsulate(worldVertices[i]);
			int count = triangles.Length / 3;
			triangleBoxes = new float[count * 6];
			for (int t = 0; t < count; t++)
			{
				Vector3 a = worldVertices[triangles[t * 3]], b = worldVertices[triangles[t * 3 + 1]], c = worldVertices[triangles[t * 3 + 2]];
				Vector3 lo = Vector3.Min(a, Vector3.Min(b, c)), hi = Vector3.Max(a, Vector3.Max(b, c));
				triangleBoxes[t * 6] = lo.x;
				triangleBoxes[t * 6 + 1] = lo.y;
				triangleBoxes[t * 6 + 2] = lo.z;
				triangleBoxes[t * 6 + 3] = hi.x;
				triangleBoxes[t * 6 + 4] = hi.y;
				triangleBoxes[t * 6 + 5] = hi.z;
			}
			return count > 0;
		}

		internal override Bounds GetWorldBounds()
		{
			UpdateCache();
			if (cachedMesh == null)
				return new Bounds(transform.position, Vector3.zero);
			return worldBounds;
		}

		internal override bool RaycastShape(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			if (!UpdateCache())
				return false;
			float boxDistance;
			if (!worldBounds.IntersectRay(ray, out boxDistance) || boxDistance > maxDistance)
				return false;
			Vector3 o = ray.origin, dir = ray.direction;
			float best = maxDistance;
			int bestTriangle = -1;
			for (int t = 0; t < triangles.Length / 3; t++)
			{
				Vector3 a = worldVertices[triangles[t * 3]], b = worldVertices[triangles[t * 3 + 1]], c = worldVertices[triangles[t * 3 + 2]];
				Vector3 e1 = b - a, e2 = c - a;
				Vector3 n = Vector3.Cross(e1, e2);
				if (Vector3.Dot(dir, n) >= 0f)
					continue;
				Vector3 pv = Vector3.Cross(dir, e2);
				float det = Vector3.Dot(e1, pv);
				if (Math.Abs(det) < 1E-12f)
					continue;
				float inv = 1f / det;
				Vector3 tv = o - a;
				float u = Vector3.Dot(tv, pv) * inv;
				if (u < 0f || u > 1f)
					continue;
				Vector3 qv = Vector3.Cross(tv, e1);
				float v = Vector3.Dot(dir, qv) * inv;
				if (v < 0f || u + v > 1f)
					continue;
				float dist = Vector3.Dot(e2, qv) * inv;
				if (dist < 0f || dist > best)
					continue;
				best = dist;
				bestTriangle = t;
			}
			if (bestTriangle < 0)
				return false;
			// This stub fills in only the hit point and distance, while Unity's mesh ray cast also
			// reports the surface normal and triangle index of the hit.
			hit.m_Point = ray.GetPoint(best);
			hit.m_Distance = best;
			return true;
		}

		// The deepest triangle contact is resolved first, then the next deepest, until none is inside the radius
		// (so the inner edges of a flat run of triangles do not tilt the response).
		internal override void CollideSphere(SphereContact contact)
		{
			if (!UpdateCache())
				return;
			float reach = contact.radius + contact.skin;
			Vector3 p = contact.center;
			Vector3 lo = worldBounds.min, hi = worldBounds.max;
			if (p.x + reach < lo.x || p.x - reach > hi.x || p.y + reach < lo.y || p.y - reach > hi.y || p.z + reach < lo.z || p.z - reach > hi.z)
				return;
			// Candidates near the sphere (with room for the pushes below).
			float margin = reach * 2f;
			List<int> near = new List<int>();
			int count = triangles.Length / 3;
			for (int t = 0; t < count; t++)
			{
				int k = t * 6;
				if (p.x + margin < triangleBoxes[k] || p.y + margin < triangleBoxes[k + 1] || p.z + margin < triangleBoxes[k + 2]
					|| p.x - margin > triangleBoxes[k + 3] || p.y - margin > triangleBoxes[k + 4] || p.z - margin > triangleBoxes[k + 5])
					continue;
				near.Add(t);
			}
			for (int iteration = 0; iteration < 8 && near.Count > 0; iteration++)
			{
				bool found = false;
				float bestSeparation = float.MaxValue;
				Vector3 bestPoint = Vector3.zero, bestNormal = Vector3.zero;
				p = contact.center;
				foreach (int t in near)
				{
					Vector3 point, normal;
					float separation;
					if (TriangleContact(t, p, contact.radius, out point, out normal, out separation) && separation < bestSeparation)
					{
						found = true;
						bestSeparation = separation;
						bestPoint = point;
						bestNormal = normal;
					}
				}
				if (!found || bestSeparation >= reach)
					return;
				contact.Touch(bestPoint, bestNormal, bestSeparation);
				if (bestSeparation >= contact.radius)
					return;
			}
		}

		// The sphere center's closest point on triangle t, the normal out of it and the center's distance.
		private bool TriangleContact(int t, Vector3 p, float radius, out Vector3 point, out Vector3 normal, out float separation)
		{
			Vector3 a = worldVertices[triangles[t * 3]], b = worldVertices[triangles[t * 3 + 1]], c = worldVertices[triangles[t * 3 + 2]];
			point = Vector3.zero;
			normal = Vector3.zero;
			separation = 0f;
			Vector3 n = Vector3.Cross(b - a, c - a);
			float area = n.magnitude;
			if (area < 1E-10f)
				return false;
			n = n / area;
			point = ClosestPointOnTriangle(p, a, b, c);
			Vector3 d = p - point;
			float dist = d.magnitude;
			float signedDistance = Vector3.Dot(p - a, n);
			if (signedDistance >= 0f)
			{
				normal = dist > 1E-06f ? d / dist : n;
				separation = dist;
				return true;
			}
			if (-signedDistance < radius && dist <= -signedDistance + 1E-04f)
			{
				// The center went behind the face (less than a radius deep): it is lifted back out in front.
				normal = n;
				separation = signedDistance;
				return true;
			}
			return false;
		}

		// Closest point on the triangle abc to p (Ericson, Real-Time Collision Detection 5.1.5).
		private static Vector3 ClosestPointOnTriangle(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
		{
			Vector3 ab = b - a, ac = c - a, ap = p - a;
			float d1 = Vector3.Dot(ab, ap), d2 = Vector3.Dot(ac, ap);
			if (d1 <= 0f && d2 <= 0f)
				return a;
			Vector3 bp = p - b;
			float d3 = Vector3.Dot(ab, bp), d4 = Vector3.Dot(ac, bp);
			if (d3 >= 0f && d4 <= d3)
				return b;
			float vc = d1 * d4 - d3 * d2;
			if (vc <= 0f && d1 >= 0f && d3 <= 0f)
				return a + ab * (d1 / (d1 - d3));
			Vector3 cp = p - c;
			float d5 = Vector3.Dot(ab, cp), d6 = Vector3.Dot(ac, cp);
			if (d6 >= 0f && d5 <= d6)
				return c;
			float vb = d5 * d2 - d1 * d6;
			if (vb <= 0f && d2 >= 0f && d6 <= 0f)
				return a + ac * (d2 / (d2 - d6));
			float va = d3 * d6 - d5 * d4;
			if (va <= 0f && (d4 - d3) >= 0f && (d5 - d6) >= 0f)
				return b + (c - b) * ((d4 - d3) / ((d4 - d3) + (d5 - d6)));
			float denom = 1f / (va + vb + vc);
			float v = vb * denom, w = vc * denom;
			return a + ab * v + ac * w;
		}
	}
}
