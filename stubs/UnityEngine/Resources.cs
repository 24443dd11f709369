// Stand-in for the Unity 4 engine's UnityEngine.Resources: a TextAsset from
// Assets/Resources/<name>.xml under the working directory; every other asset type gives null.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
				return null;
			string file = Path.Combine(Directory.GetCurrentDirectory(), "Assets", "Resources", path + ".xml");
			if (!File.Exists(file))
				return null;
			TextAsset asset = new TextAsset(File.ReadAllText(file));
			asset.name = Path.GetFileName(path);
			return asset;
		}

		public static void UnloadUnusedAssets()
		{
		}
	}
}
