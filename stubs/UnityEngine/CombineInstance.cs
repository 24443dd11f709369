// Stand-in for the Unity 4 engine's UnityEngine.CombineInstance: one mesh and its matrix for
// Mesh.CombineMeshes.
namespace UnityEngine
{
	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public Matrix4x4 transform { get; set; }
	}
}
