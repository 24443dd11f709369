// Stand-in for the Unity 4 engine's UnityEngine.BoxCollider (center and size in local space, turned and
// scaled by the transform).
using System;

namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override Bounds GetWorldBounds()
		{
			Matrix4x4 m = transform.localToWorldMatrix;
			Vector3 e = size * 0.5f;
			Bounds b = new Bounds(m.MultiplyPoint3x4(center), Vector3.zero);
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
				b.Encapsulate(m.MultiplyPoint3x4(corner));
			}
			return b;
		}

		internal override bool RaycastShape(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Matrix4x4 toWorld = transform.localToWorldMatrix;
			Matrix4x4 toLocal = toWorld.inverse;
			Vector3 o = toLocal.MultiplyPoint3x4(ray.origin);
			Vector3 d = toLocal.MultiplyVector(ray.direction);
			Vector3 lo = center - size * 0.5f, hi = center + size * 0.5f;
			if (o.x > lo.x && o.x < hi.x && o.y > lo.y && o.y < hi.y && o.z > lo.z && o.z < hi.z)
				return false;
			float tMin = 0f, tMax = float.MaxValue;
			int axis = -1;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1E-12f)
				{
					if (o[i] < lo[i] || o[i] > hi[i])
						return false;
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				if (t1 > tMin) { tMin = t1; axis = i; }
				if (t2 < tMax) tMax = t2;
				if (tMin > tMax)
					return false;
			}
			if (axis < 0)
				return false;
			Vector3 p = toWorld.MultiplyPoint3x4(o + d * tMin);
			float dist = (p - ray.origin).magnitude;
			if (dist > maxDistance)
				return false;
			// Only the point and distance are set; a Unity hit also reports the surface normal,
			// which is never filled in here.
			hit.m_Point = p;
			hit.m_Distance = dist;
			return true;
		}

		internal override void CollideSphere(SphereContact contact)
		{
			Matrix4x4 toWorld = transform.localToWorldMatrix;
			Matrix4x4 toLocal = toWorld.inverse;
			Vector3 p = toLocal.MultiplyPoint3x4(contact.center);
			Vector3 lo = center - size * 0.5f, hi = center + size * 0.5f;
			Vector3 q = Vector3.Max(lo, Vector3.Min(hi, p));
			if (p.x < lo.x || p.x > hi.x || p.y < lo.y || p.y > hi.y || p.z < lo.z || p.z > hi.z)
			{
				Vector3 wq = toWorld.MultiplyPoint3x4(q);
				Vector3 d = contact.center - wq;
				float dist = d.magnitude;
				if (dist > 1E-06f)
				{
					contact.Touch(wq, d / dist, dist);
					return;
				}
			}
			// Inside: out through the nearest face (measured in world units).
			float best = float.MaxValue;
			Vector3 bestLocal = p, bestNormal = Vector3.up;
			for (int i = 0; i < 3; i++)
			{
				Vector3 axis = Vector3.zero;
				axis[i] = 1f;
				float scale = toWorld.MultiplyVector(axis).magnitude;
				for (int s = 0; s < 2; s++)
				{
					float face = s == 0 ? lo[i] : hi[i];
					float dist = Math.Abs(p[i] - face) * scale;
					if (dist < best)
					{
						best = dist;
						bestLocal = p;
						bestLocal[i] = face;
						Vector3 ln = Vector3.zero;
						ln[i] = s == 0 ? -1f : 1f;
						bestNormal = toLocal.transpose.MultiplyVector(ln).normalized;
					}
				}
			}
			contact.Touch(toWorld.MultiplyPoint3x4(bestLocal), bestNormal, -best);
		}
	}
}
