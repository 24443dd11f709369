// Stand-in for the Unity 4 engine's UnityEngine.Behaviour: a component that can be enabled.
using System;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		private bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value)
					return;
				isEnabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null && mb.awoken && !destroyed && owner != null && owner.activeInHierarchy)
				{
					if (value)
						mb.CallMessage(MonoBehaviour.Msg.OnEnable);
					else
						mb.CallMessage(MonoBehaviour.Msg.OnDisable);
				}
			}
		}

		// Per-frame work of engine components (Animation, AudioSource), after Update.
		internal virtual void Tick()
		{
		}

		internal bool isActiveAndEnabled
		{
			get { return isEnabled && !destroyed && owner != null && owner.activeInHierarchy; }
		}
	}
}
