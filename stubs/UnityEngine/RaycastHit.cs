// Stand-in for the Unity 4 engine's UnityEngine.RaycastHit (what Physics.Raycast and Collider.Raycast found).
namespace UnityEngine
{
	public struct RaycastHit
	{
		internal Vector3 m_Point;
		internal float m_Distance;

		public Vector3 point { get { return m_Point; } set { m_Point = value; } }
	}
}
