using System;
using System.IO;
using System.Xml;
using UnityEngine;
using Object = UnityEngine.Object;

// A temp dir as the cwd, holding a copy of the shipped Assets/Resources (saves and the savegame land
// there), with what the game prints caught; the cwd, the console and the debug mode come back on Dispose.
public class TempWorld : IDisposable
{
	readonly string cwd = Directory.GetCurrentDirectory();
	readonly string temp = Path.Combine(Path.GetTempPath(), "world-" + Guid.NewGuid().ToString("N"));
	readonly TextWriter stdout = Console.Out;
	readonly StringWriter printed = new StringWriter();

	public TempWorld()
	{
		string root = AppContext.BaseDirectory;
		while (!Directory.Exists(Path.Combine(root, "Assets", "Resources")))
			root = Path.GetDirectoryName(root);
		Directory.CreateDirectory(Path.Combine(temp, "Assets", "Resources"));
		foreach (string file in Directory.GetFiles(Path.Combine(root, "Assets", "Resources")))
			File.Copy(file, Path.Combine(temp, "Assets", "Resources", Path.GetFileName(file)));
		Directory.SetCurrentDirectory(temp);
		Console.SetOut(printed);
	}

	public virtual void Dispose()
	{
		Console.SetOut(stdout);
		Directory.SetCurrentDirectory(cwd);
		HillrideDebugMode.isDebug = false;
		Directory.Delete(temp, true);
	}

	public string Printed { get { return printed.ToString(); } }

	public XmlDocument Read(string name)
	{
		XmlDocument doc = new XmlDocument();
		doc.Load(Path.Combine(temp, "Assets", "Resources", name + ".xml"));
		return doc;
	}

	public static T Find<T>() where T : Object { return (T)Object.FindObjectOfType(typeof(T)); }
}
