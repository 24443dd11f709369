// Stand-in for the Unity 4 engine's UnityEngine.RaycastHit (what Physics.Raycast and Collider.Raycast found).
namespace UnityEngine
{
	public struct RaycastHit
	{
		internal Vector3 m_Point;
		internal Vector3 m_Normal;
		internal float m_Distance;
		internal Collider m_Collider;
		internal int m_TriangleIndex;

		public Vector3 point { get { return m_Point; } set { m_Point = value; } }
		public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
		public float distance { get { return m_Distance; } set { m_Distance = value; } }
		public int triangleIndex { get { return m_TriangleIndex; } }
		public Collider collider { get { return m_Collider; } }
		public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
		public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
	}
}
