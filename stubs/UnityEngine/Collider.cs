// Stand-in for the Unity 4 engine's UnityEngine.Collider: the base of the shapes the stand-in physics knows
// (SphereCollider, BoxCollider, MeshCollider), with world bounds, ray casts and sphere contacts.
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		private PhysicMaterial m_Material;

		public PhysicMaterial material
		{
			get { return m_Material; }
			set { m_Material = value; }
		}

		// The Rigidbody on this object or on the nearest parent that has one.
		public Rigidbody attachedRigidbody
		{
			get
			{
				Transform t = transform;
				while (t != null)
				{
					Rigidbody body = t.gameObject.GetComponent<Rigidbody>();
					if (body != null)
						return body;
					t = t.parent;
				}
				return null;
			}
		}

		// World-space axis-aligned bounds.
		public Bounds bounds
		{
			get { return GetWorldBounds(); }
		}

		// A ray cast against this collider only (layers ignored). A ray starting inside a sphere or box does not
		// hit it; a mesh is hit on the front side of its triangles only.
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			if (!enabled || !gameObject.activeInHierarchy)
				return false;
			if (!RaycastShape(ray, distance, out hitInfo))
				return false;
			return true;
		}

		internal virtual Bounds GetWorldBounds()
		{
			return new Bounds(transform.position, Vector3.zero);
		}

		internal virtual bool RaycastShape(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			return false;
		}

		// Calls contact.Touch for each surface point closer than contact's radius plus skin.
		internal virtual void CollideSphere(SphereContact contact)
		{
		}
	}

	// One moving sphere being kept out of the other colliders during a physics step: its center is pushed
	// out along each contact normal and the velocity into the surface is removed.
	internal class SphereContact
	{
		internal Vector3 center;
		internal float radius;
		internal float skin;
		internal Vector3 velocity;
		internal RigidbodyConstraints constraints;
		internal bool touching;

		// point: closest surface point; normal: out of the surface toward the sphere; separation: distance of
		// the center from the surface along the normal (negative when the center is behind the surface).
		// Within radius + skin it is touching; within radius it is pushed out and stopped going in.
		internal void Touch(Vector3 point, Vector3 normal, float separation)
		{
			if (separation >= radius + skin)
				return;
			touching = true;

			Vector3 allowed = normal;
			if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) allowed.x = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) allowed.y = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) allowed.z = 0f;
			float along = Vector3.Dot(allowed, normal);
			if (along < 1E-04f)
				return;
			if (separation >= radius)
				return;
			center += allowed * ((radius - separation) / along);
			float into = Vector3.Dot(velocity, normal);
			if (into < 0f)
				velocity -= allowed * (into / along);
		}
	}
}
