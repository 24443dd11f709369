// Stand-in for the Unity 4 engine's UnityEngine.Input: Engine sets which keys and mouse buttons are
// held and where the mouse is; each frame sees the holds as they were at its start, and Get...Down
// is true only in the first frame a hold is seen.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> frameHeld = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		internal static Vector3 mousePos = Vector3.zero;

		public static Vector3 mousePosition { get { return mousePos; } }

		public static bool GetKey(KeyCode key) { return frameHeld.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

		public static bool GetMouseButton(int button) { return frameHeld.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }

		// Unity's default input manager: "Jump" is the space bar.
		public static bool GetButtonDown(string buttonName) { return GetKeyDown(ButtonKey(buttonName)); }

		private static KeyCode ButtonKey(string buttonName)
		{
			switch (buttonName)
			{
				case "Jump": return KeyCode.Space;
				case "Fire1": return KeyCode.LeftControl;
				case "Submit": return KeyCode.Return;
				case "Cancel": return KeyCode.Escape;
				default:
					throw new System.ArgumentException("Input Button " + buttonName + " is not setup.");
			}
		}

		internal static void SetKey(KeyCode key, bool isHeld)
		{
			if (isHeld)
				held.Add(key);
			else
				held.Remove(key);
		}

		internal static void SetMouseButton(int button, bool isHeld)
		{
			SetKey(KeyCode.Mouse0 + button, isHeld);
		}

		internal static void BeginFrame()
		{
			down.Clear();
			foreach (KeyCode key in held)
			{
				if (!frameHeld.Contains(key))
					down.Add(key);
			}
			frameHeld.Clear();
			frameHeld.UnionWith(held);
		}

		internal static void Reset()
		{
			held.Clear();
			frameHeld.Clear();
			down.Clear();
			mousePos = Vector3.zero;
		}
	}
}
