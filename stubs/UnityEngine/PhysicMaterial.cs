// Stand-in for the Unity 4 engine's UnityEngine.PhysicMaterial (values held only: the stand-in physics
// has no friction or bounce).
namespace UnityEngine
{
	public class PhysicMaterial : Object
	{
		public float dynamicFriction = 0.6f;
		public float staticFriction = 0.6f;
		public float bounciness;

		public PhysicMaterial()
		{
		}

		public PhysicMaterial(string name)
		{
			this.name = name;
		}
	}
}
