using System;
using System.IO;
using UnityEngine;
using Xunit;
public class ScratchH4
{
	[Fact]
	public void Heights()
	{
		string cwd = Directory.GetCurrentDirectory();
		Directory.SetCurrentDirectory("/tmp/h4/hill");
		Engine.Reset();
		Scenes.BuildRide(new[] { "Level1" }, false);
		Engine.Frame(1f / 60f);
		TerrainHandler t = (TerrainHandler)UnityEngine.Object.FindObjectOfType(typeof(TerrainHandler));
		string s = "";
		for (float x = -20; x <= 60; x += 4) s += x + ":" + t.GetHillHeightOnPosition(new Vector3(x, 0, 0)).ToString("0.0") + "/" + t.GetHillZeroHeightOnPosition(x).ToString("0.0") + " ";
		Directory.SetCurrentDirectory(cwd);
		File.WriteAllText("/tmp/h4/heights.txt", s);
	}
}
