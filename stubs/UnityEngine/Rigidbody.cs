// Stand-in for the Unity 4 engine's UnityEngine.Rigidbody: a plain body that Physics.Simulate moves each
// fixed step (gravity, drag, velocity, freeze constraints); no inertia tensor, no friction.
using System;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		private Vector3 m_Velocity;
		private Vector3 m_AngularVelocity;
		private bool m_Sleeping;

		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public bool useGravity = true;
		public bool isKinematic;
		public RigidbodyConstraints constraints;
		public RigidbodyInterpolation interpolation;
		public Vector3 centerOfMass;

		// Added forces (as accelerations) waiting for the next step; a position for MovePosition.
		[NonSerialized] internal Vector3 pendingAcceleration;
		[NonSerialized] internal Vector3 pendingAngularAcceleration;
		[NonSerialized] internal bool hasPendingMove;
		[NonSerialized] internal Vector3 pendingMove;

		public Vector3 velocity
		{
			get { return m_Velocity; }
			set
			{
				m_Velocity = value;
				m_Sleeping = false;
			}
		}

		public Vector3 angularVelocity
		{
			get { return m_AngularVelocity; }
			set
			{
				m_AngularVelocity = value;
				m_Sleeping = false;
			}
		}

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public Quaternion rotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		public Vector3 worldCenterOfMass
		{
			get { return transform.TransformPoint(centerOfMass); }
		}

		public void AddForce(Vector3 force, ForceMode mode)
		{
			float m = mass > 0f ? mass : 1f;
			switch (mode)
			{
				case ForceMode.Force: pendingAcceleration += force / m; break;
				case ForceMode.Acceleration: pendingAcceleration += force; break;
				case ForceMode.Impulse: m_Velocity += force / m; break;
				case ForceMode.VelocityChange: m_Velocity += force; break;
			}
			m_Sleeping = false;
		}

		public void AddForce(Vector3 force)
		{
			AddForce(force, ForceMode.Force);
		}

		public void AddForce(float x, float y, float z)
		{
			AddForce(new Vector3(x, y, z), ForceMode.Force);
		}

		// The inertia is taken as the mass about every axis.
		public void AddTorque(Vector3 torque, ForceMode mode)
		{
			float m = mass > 0f ? mass : 1f;
			switch (mode)
			{
				case ForceMode.Force: pendingAngularAcceleration += torque / m; break;
				case ForceMode.Acceleration: pendingAngularAcceleration += torque; break;
				case ForceMode.Impulse: m_AngularVelocity += torque / m; break;
				case ForceMode.VelocityChange: m_AngularVelocity += torque; break;
			}
			m_Sleeping = false;
		}

		public void AddTorque(Vector3 torque)
		{
			AddTorque(torque, ForceMode.Force);
		}

		// The body is put there at the next fixed step.
		public void MovePosition(Vector3 position)
		{
			pendingMove = position;
			hasPendingMove = true;
		}

		public void Sleep()
		{
			m_Sleeping = true;
			m_Velocity = Vector3.zero;
			m_AngularVelocity = Vector3.zero;
		}

		public void WakeUp()
		{
			m_Sleeping = false;
		}

		public bool IsSleeping()
		{
			return m_Sleeping;
		}

		// Sets the velocity without waking the body (the physics' own writes).
		internal void SetVelocityInternal(Vector3 v)
		{
			m_Velocity = v;
		}

		internal void SetAngularVelocityInternal(Vector3 v)
		{
			m_AngularVelocity = v;
		}
	}
}
