using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A debug text on screen; each caller keeps one text under its key, and the label shows them
/// all in the order the keys first came.
/// </summary>
public class ScenarioDebugLabel : MonoBehaviour
{
	public UILabel label;

	private List<string> keys = new List<string>();
	private Dictionary<string, string> texts = new Dictionary<string, string>();

	public void SetText(string key, string text)
	{
		if (texts.ContainsKey(key) == false)
		{
			keys.Add(key);
		}
		texts[key] = text;

		string allText = string.Empty;
		for (int i = 0; i < keys.Count; i++)
		{
			allText += texts[keys[i]];
		}
		label.text = allText;
	}
}
