// Stand-in for the Unity 4 engine's UnityEngine.MeshFilter: holds the object's mesh.
namespace UnityEngine
{
	public sealed class MeshFilter : Component
	{
		private Mesh filterMesh;

		public Mesh sharedMesh
		{
			get { return filterMesh; }
			set { filterMesh = value; }
		}

		// Unity makes a mesh when there is none; the stand-in does not copy a shared one.
		public Mesh mesh
		{
			get
			{
				if (filterMesh == null)
					filterMesh = new Mesh();
				return filterMesh;
			}
			set { filterMesh = value; }
		}
	}
}
