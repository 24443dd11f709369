// Stand-in for the Unity 4 engine's UnityEngine.Renderer: nothing is drawn; the materials and flags are
// held. As in Unity, reading `material(s)` gives this renderer its own copy of the shared material(s).
namespace UnityEngine
{
	public class Renderer : Component
	{
		private Material[] rendererMaterials = new Material[0];
		/// <summary>
		/// Once set, this flag is never cleared, so a material assigned later through
		/// sharedMaterial(s) comes back from material(s) uncopied. Unity copies a newly shared
		/// material again on that read.
		/// </summary>
		private bool instanced;
		private bool shadowsCast = true;
		private bool shadowsReceived = true;

		public bool castShadows
		{
			get { return shadowsCast; }
			set { shadowsCast = value; }
		}

		public bool receiveShadows
		{
			get { return shadowsReceived; }
			set { shadowsReceived = value; }
		}

		public Material sharedMaterial
		{
			get { return rendererMaterials.Length > 0 ? rendererMaterials[0] : null; }
			set { SetFirst(value); }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])rendererMaterials.Clone(); }
			set { rendererMaterials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		public Material material
		{
			get
			{
				Instance();
				return sharedMaterial;
			}
			set
			{
				SetFirst(value);
				instanced = true;
			}
		}

		public Material[] materials
		{
			get
			{
				Instance();
				return sharedMaterials;
			}
			set
			{
				sharedMaterials = value;
				instanced = true;
			}
		}

		private void SetFirst(Material value)
		{
			if (rendererMaterials.Length == 0)
				rendererMaterials = new Material[1];
			rendererMaterials[0] = value;
		}

		private void Instance()
		{
			if (instanced)
				return;
			instanced = true;
			for (int i = 0; i < rendererMaterials.Length; i++)
			{
				if (rendererMaterials[i] != null)
				{
					Material copy = new Material(rendererMaterials[i]);
					copy.name = rendererMaterials[i].name + " (Instance)";
					rendererMaterials[i] = copy;
				}
			}
		}
	}
}
