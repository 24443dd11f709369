// Stand-in for the Unity 4 engine's UnityEngine.Collision: what OnCollisionEnter/Stay/Exit receive,
// describing the other side of the contact.
namespace UnityEngine
{
	public class Collision
	{
		internal Collider m_Collider;
		internal Rigidbody m_Rigidbody;
		internal Vector3 m_RelativeVelocity;

		public Vector3 relativeVelocity { get { return m_RelativeVelocity; } }
		public Transform transform { get { return m_Rigidbody != null ? m_Rigidbody.transform : (m_Collider != null ? m_Collider.transform : null); } }
	}
}
