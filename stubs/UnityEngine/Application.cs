// Stand-in for the Unity 4 engine's UnityEngine.Application: the platform and editor flag set through
// Engine, a persistent data folder under the working directory, and LoadLevel that only prints and
// keeps the level name (no scene is loaded).
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		internal static RuntimePlatform currentPlatform = RuntimePlatform.WindowsPlayer;
		internal static bool editor;
		private static string levelName = "";

		public static RuntimePlatform platform { get { return currentPlatform; } }
		public static bool isEditor { get { return editor; } }
		public static string loadedLevelName { get { return levelName; } }

		public static string persistentDataPath
		{
			get
			{
				string path = Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void LoadLevel(string name)
		{
			Console.WriteLine("LoadLevel " + name);
			levelName = name;
		}

		internal static void Reset()
		{
			currentPlatform = RuntimePlatform.WindowsPlayer;
			editor = false;
			levelName = "";
		}
	}
}
