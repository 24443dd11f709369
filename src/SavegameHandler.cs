using UnityEngine;
using System.IO;
using System.Xml.Serialization;

/// <summary>
/// Writes the StoryHandler's story state to the savegame file; the StoryHandler reads it back at
/// its start.
/// </summary>
public class SavegameHandler : MonoBehaviour
{
	public static string SavegamePath
	{
		get { return Path.Combine(Application.persistentDataPath, "savegame.xml"); }
	}

	public void SaveSavegame()
	{
		StoryHandler storyHandler = FindObjectOfType(typeof(StoryHandler)) as StoryHandler;
		if (storyHandler == null)
		{
			return;
		}

		XmlSerializer serializer = new XmlSerializer(typeof(StoryState));
		using (StreamWriter writer = new StreamWriter(SavegamePath))
		{
			serializer.Serialize(writer, storyHandler.storyState);
		}
		Debug.Log("Savegame written: " + SavegamePath);
	}
}
