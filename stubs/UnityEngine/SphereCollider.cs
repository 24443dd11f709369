// Stand-in for the Unity 4 engine's UnityEngine.SphereCollider (center in local space, radius scaled by the
// largest axis of the world scale).
using System;

namespace UnityEngine
{
	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal Vector3 WorldCenter
		{
			get { return transform.localToWorldMatrix.MultiplyPoint3x4(center); }
		}

		internal float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			}
		}

		internal override Bounds GetWorldBounds()
		{
			float r = WorldRadius;
			return new Bounds(WorldCenter, new Vector3(r, r, r) * 2f);
		}

		internal override bool RaycastShape(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Vector3 c = WorldCenter;
			float r = WorldRadius;
			Vector3 oc = ray.origin - c;
			float cc = Vector3.Dot(oc, oc) - r * r;
			if (cc <= 0f)
				return false;
			float b = Vector3.Dot(oc, ray.direction);
			float disc = b * b - cc;
			if (b > 0f || disc < 0f)
				return false;
			float t = -b - (float)Math.Sqrt(disc);
			if (t < 0f || t > maxDistance)
				return false;
			hit.m_Point = ray.GetPoint(t);
			hit.m_Distance = t;
			return true;
		}

		internal override void CollideSphere(SphereContact contact)
		{
			Vector3 c = WorldCenter;
			float r = WorldRadius;
			Vector3 d = contact.center - c;
			float dist = d.magnitude;
			Vector3 n = dist > 1E-06f ? d / dist : Vector3.up;
			contact.Touch(c + n * r, n, dist - r);
		}
	}
}
