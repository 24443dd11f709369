// Stand-in for the Unity 4 engine's UnityEngine.Physics, kept plain: gravity, ray casts against the sphere,
// box and mesh colliders, and the fixed step (Simulate, called by Engine) that moves the rigidbodies, keeps
// each moving body's SphereColliders out of the other colliders (no other collision response) and sends
// OnCollisionEnter/Stay/Exit to both sides.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;

		// A sphere within this distance of a surface is still touching it (so a resting body stays in contact).
		internal const float ContactSkin = 0.01f;

		private static Vector3 s_Gravity = new Vector3(0f, -9.81f, 0f);
		private static List<Pair> s_Touching = new List<Pair>();

		public static Vector3 gravity
		{
			get { return s_Gravity; }
			set { s_Gravity = value; }
		}

		// Back to the start state (Engine.Reset).
		internal static void Reset()
		{
			s_Gravity = new Vector3(0f, -9.81f, 0f);
			s_Touching = new List<Pair>();
		}

		#region Raycast

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			float best = distance;
			foreach (Collider c in ActiveColliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0)
					continue;
				RaycastHit hit;
				if (c.RaycastShape(ray, best, out hit) && (!found || hit.m_Distance < best))
				{
					hitInfo = hit;
					best = hit.m_Distance;
					found = true;
				}
			}
			return found;
		}

		#endregion

		private static List<Collider> ActiveColliders()
		{
			Object[] found = Object.FindObjectsOfType(typeof(Collider));
			List<Collider> list = new List<Collider>(found.Length);
			foreach (Object o in found)
			{
				Collider c = o as Collider;
				if (c != null && c.enabled)
					list.Add(c);
			}
			return list;
		}

		private static bool IsDynamic(Rigidbody body, Dictionary<Rigidbody, HingeJoint> held)
		{
			return body != null && !body.isKinematic && !held.ContainsKey(body);
		}

		#region Simulate

		// One fixed step: joints take their offsets, free bodies move, moving spheres are kept out of the other
		// colliders, jointed bodies follow, then the collision messages go out.
		internal static void Simulate(float dt)
		{
			Dictionary<Rigidbody, HingeJoint> held = new Dictionary<Rigidbody, HingeJoint>();
			foreach (Object o in Object.FindObjectsOfType(typeof(HingeJoint)))
			{
				HingeJoint joint = (HingeJoint)o;
				Rigidbody body = joint.gameObject.GetComponent<Rigidbody>();
				if (body == null || held.ContainsKey(body))
					continue;
				held[body] = joint;
				RecordJointOffset(joint, body);
			}

			Object[] bodies = Object.FindObjectsOfType(typeof(Rigidbody));
			foreach (Object o in bodies)
				Integrate((Rigidbody)o, dt, held);

			List<Pair> touching = new List<Pair>();
			List<Collider> colliders = ActiveColliders();
			List<Rigidbody> attached = new List<Rigidbody>(colliders.Count);
			foreach (Collider c in colliders)
				attached.Add(c.attachedRigidbody);
			for (int i = 0; i < colliders.Count; i++)
			{
				SphereCollider sphere = colliders[i] as SphereCollider;
				// Trigger colliders are passed over, and this stub never sends OnTriggerEnter,
				// OnTriggerStay or OnTriggerExit. Unity reports trigger overlaps with those
				// messages.
				if (sphere != null && !sphere.isTrigger && IsDynamic(attached[i], held))
					KeepOut(sphere, attached[i], colliders, attached, held, touching);
			}

			HashSet<Rigidbody> followed = new HashSet<Rigidbody>();
			foreach (KeyValuePair<Rigidbody, HingeJoint> entry in held)
				Follow(entry.Key, held, followed, new HashSet<Rigidbody>());

			SendMessages(touching);
		}

		private static void RecordJointOffset(HingeJoint joint, Rigidbody body)
		{
			Transform t = body.transform;
			Rigidbody to = joint.connectedBody;
			bool moved = !joint.hasOffset || !ReferenceEquals(joint.offsetBody, to) || t.position != joint.lastPosition || t.rotation != joint.lastRotation;
			if (!moved)
				return;
			joint.hasOffset = true;
			joint.offsetBody = to;
			if (to != null)
			{
				Quaternion inverse = Quaternion.Inverse(to.transform.rotation);
				joint.offsetPosition = inverse * (t.position - to.transform.position);
				joint.offsetRotation = inverse * t.rotation;
			}
			else
			{
				joint.offsetPosition = t.position;
				joint.offsetRotation = t.rotation;
			}
		}

		private static void Integrate(Rigidbody body, float dt, Dictionary<Rigidbody, HingeJoint> held)
		{
			if (held.ContainsKey(body))
				return;
			Transform t = body.transform;
			if (body.isKinematic)
				return;

			RigidbodyConstraints frozen = body.constraints;
			Vector3 v = body.velocity;
			if (body.useGravity)
				v += s_Gravity * dt;
			v *= 1f / (1f + body.drag * dt);
			if ((frozen & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
			if ((frozen & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
			if ((frozen & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
			body.velocity = v;
			if (v.sqrMagnitude > 0f)
				t.position = t.position + v * dt;

			Vector3 w = body.angularVelocity;
			w *= 1f / (1f + body.angularDrag * dt);
			if ((frozen & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0f;
			if ((frozen & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0f;
			if ((frozen & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0f;
			body.angularVelocity = w;
			// Angular speed is never clamped here, while Unity limits it to
			// Rigidbody.maxAngularVelocity. Bodies in this stub also never fall asleep, unlike
			// Unity's, which sleep once they slow down.
			float speed = w.magnitude;
			if (speed > 0f)
				t.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, w / speed) * t.rotation;
		}

		private static void KeepOut(SphereCollider sphere, Rigidbody body, List<Collider> colliders, List<Rigidbody> attached, Dictionary<Rigidbody, HingeJoint> held, List<Pair> touching)
		{
			SphereContact contact = new SphereContact();
			contact.center = sphere.WorldCenter;
			contact.radius = sphere.WorldRadius;
			contact.skin = ContactSkin;
			contact.velocity = body.velocity;
			contact.constraints = body.constraints;
			Vector3 startCenter = contact.center;
			Vector3 velocityBefore = body.velocity;
			HingeJoint ownJoint;
			held.TryGetValue(body, out ownJoint);

			for (int i = 0; i < colliders.Count; i++)
			{
				Collider other = colliders[i];
				Rigidbody otherBody = attached[i];
				if (ReferenceEquals(other, sphere) || other.isTrigger || (otherBody != null && ReferenceEquals(otherBody, body)))
					continue;
				HingeJoint otherJoint;
				if (otherBody != null && held.TryGetValue(otherBody, out otherJoint) && otherJoint.connectedBody == body)
					continue;
				if (ownJoint != null && otherBody != null && ownJoint.connectedBody == otherBody)
					continue;

				contact.touching = false;
				other.CollideSphere(contact);
				if (!contact.touching)
					continue;
				Pair pair = new Pair();
				pair.a = sphere;
				pair.b = other;
				pair.bodyA = body;
				pair.bodyB = otherBody;
				pair.velocityA = velocityBefore;
				pair.velocityB = otherBody != null ? otherBody.velocity : Vector3.zero;
				if (!touching.Exists(p => p.SameAs(pair)))
					touching.Add(pair);
			}

			Vector3 delta = contact.center - startCenter;
			if (delta.sqrMagnitude > 0f)
				body.transform.position = body.transform.position + delta;
			body.velocity = contact.velocity;
		}

		// Puts a jointed body at its offset from the connected body (which is placed first when jointed too).
		private static void Follow(Rigidbody body, Dictionary<Rigidbody, HingeJoint> held, HashSet<Rigidbody> followed, HashSet<Rigidbody> visiting)
		{
			if (followed.Contains(body) || !visiting.Add(body))
				return;
			// The jointed body is pinned rigidly at its recorded offset, or to a fixed world pose
			// when there is no connected body. It never swings about the hinge axis, as a Unity
			// HingeJoint lets it.
			HingeJoint joint = held[body];
			Rigidbody to = joint.connectedBody;
			Transform t = body.transform;
			if (to != null)
			{
				if (held.ContainsKey(to))
					Follow(to, held, followed, visiting);
				Quaternion r = to.transform.rotation;
				t.position = to.transform.position + r * joint.offsetPosition;
				t.rotation = r * joint.offsetRotation;
				body.velocity = to.velocity;
			}
			else if (joint.hasOffset)
			{
				t.position = joint.offsetPosition;
				t.rotation = joint.offsetRotation;
				body.velocity = Vector3.zero;
			}
			joint.lastPosition = t.position;
			joint.lastRotation = t.rotation;
			followed.Add(body);
		}

		#endregion

		#region Collision messages

		private class Pair
		{
			internal Collider a;
			internal Collider b;
			internal Rigidbody bodyA;
			internal Rigidbody bodyB;
			internal Vector3 velocityA;
			internal Vector3 velocityB;

			internal bool SameAs(Pair other)
			{
				return (ReferenceEquals(a, other.a) && ReferenceEquals(b, other.b)) || (ReferenceEquals(a, other.b) && ReferenceEquals(b, other.a));
			}
		}

		private static void SendMessages(List<Pair> touching)
		{
			List<Pair> previous = s_Touching;
			s_Touching = touching;
			foreach (Pair pair in touching)
			{
				bool stays = previous.Exists(p => p.SameAs(pair));
				Send(pair, stays ? "OnCollisionStay" : "OnCollisionEnter");
			}
			foreach (Pair pair in previous)
			{
				if (!touching.Exists(p => p.SameAs(pair)))
					Send(pair, "OnCollisionExit");
			}
		}

		private static void Send(Pair pair, string message)
		{
			SendSide(pair.a, pair.bodyA, pair.b, pair.bodyB, pair.velocityA, pair.velocityB, message);
			SendSide(pair.b, pair.bodyB, pair.a, pair.bodyA, pair.velocityB, pair.velocityA, message);
		}

		// To the collider's object, and to its rigidbody's object when that is another one.
		private static void SendSide(Collider self, Rigidbody selfBody, Collider other, Rigidbody otherBody, Vector3 selfVelocity, Vector3 otherVelocity, string message)
		{
			if (self == null || self.gameObject == null || !self.gameObject.activeInHierarchy)
				return;
			Collision collision = new Collision();
			collision.m_Collider = other;
			collision.m_Rigidbody = otherBody;
			collision.m_RelativeVelocity = otherVelocity - selfVelocity;
			GameObject target = self.gameObject;
			target.SendMessage(message, collision, SendMessageOptions.DontRequireReceiver);
			if (selfBody != null && selfBody.gameObject != null && !ReferenceEquals(selfBody.gameObject, target) && selfBody.gameObject.activeInHierarchy)
				selfBody.gameObject.SendMessage(message, collision, SendMessageOptions.DontRequireReceiver);
		}

		#endregion
	}
}
