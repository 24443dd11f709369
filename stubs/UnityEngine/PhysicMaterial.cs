// Stand-in for the Unity 4 engine's UnityEngine.PhysicMaterial (values held only: the stand-in physics
// has no friction or bounce).
namespace UnityEngine
{
	public class PhysicMaterial : Object
	{
		public PhysicMaterial()
		{
		}

		public PhysicMaterial(string name)
		{
			this.name = name;
		}
	}
}
