// Stand-in for the Unity 4 engine's UnityEngine.Camera: nothing is rendered; it maps between the fixed
// 960 x 640 screen and the world as a perspective camera (field of view 60) and holds its settings.
using System;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		private const float fov = 60f;
		private const float near = 0.3f;
		private TransparencySortMode sortMode;

		public TransparencySortMode transparencySortMode { get { return sortMode; } set { sortMode = value; } }
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		// The enabled camera on an active object tagged "MainCamera", else the first enabled camera.
		public static Camera main
		{
			get
			{
				Camera[] cameras = (Camera[])FindObjectsOfType(typeof(Camera));
				Camera first = null;
				foreach (Camera camera in cameras)
				{
					if (!camera.enabled)
						continue;
					if (camera.gameObject.tag == "MainCamera")
						return camera;
					if (first == null)
						first = camera;
				}
				return first;
			}
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			float x = position.x / Screen.width * 2f - 1f;
			float y = position.y / Screen.height * 2f - 1f;
			Transform t = transform;
			Quaternion rotation = t.rotation;
			float tanHalf = (float)Math.Tan(fov * 0.5 * Math.PI / 180.0);
			Vector3 direction = new Vector3(x * tanHalf * aspect, y * tanHalf, 1f);
			return new Ray(t.position + rotation * (direction * near), (rotation * direction).normalized);
		}

		// Screen pixels (x, y) and the distance in front of the camera (z).
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Transform t = transform;
			Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
			float tanHalf = (float)Math.Tan(fov * 0.5 * Math.PI / 180.0);
			float x = local.x / (local.z * tanHalf * aspect);
			float y = local.y / (local.z * tanHalf);
			return new Vector3((x + 1f) * 0.5f * Screen.width, (y + 1f) * 0.5f * Screen.height, local.z);
		}
	}
}
