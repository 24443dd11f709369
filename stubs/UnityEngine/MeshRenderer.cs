// Stand-in for the Unity 4 engine's UnityEngine.MeshRenderer (its members are Renderer's).
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
