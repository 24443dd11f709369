using UnityEngine;
using System.IO;
using System.Xml.Serialization;

/// <summary>
/// Kept across scenes: holds the story state (read from the savegame at its start), the fader,
/// keeps a scenario's total when it beats the best, and loads the story score and main menu scenes.
/// </summary>
public class StoryHandler : MonoBehaviour
{
	public StoryState storyState = new StoryState();
	public IngameFader ingameFader;
	public string storyscoreLevelName = "Storyscore";

	private bool isLoading = true;
	private bool hasDoneANewScenarioRecord = false;

	public bool IsLoading { get { return isLoading; } }
	public bool HasDoneANewScenarioRecord { get { return hasDoneANewScenarioRecord; } }

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		ReadSavegame();
	}

	/// <summary>
	/// Reads the savegame, if there is one; IsLoading is true until it is read.
	/// </summary>
	void ReadSavegame()
	{
		isLoading = true;
		if (File.Exists(SavegameHandler.SavegamePath))
		{
			XmlSerializer serializer = new XmlSerializer(typeof(StoryState));
			using (StreamReader reader = new StreamReader(SavegameHandler.SavegamePath))
			{
				storyState = (StoryState)serializer.Deserialize(reader);
			}
			Debug.Log("Savegame read: total " + storyState.GetTotalscore());
		}
		isLoading = false;
	}

	/// <summary>
	/// Keeps the finished scenario's total when it beats the scenario's best score.
	/// </summary>
	public void HandleDoneScenarioscore()
	{
		hasDoneANewScenarioRecord = false;

		HighscoreHandler highscoreHandler = FindObjectOfType(typeof(HighscoreHandler)) as HighscoreHandler;
		if (highscoreHandler == null)
		{
			return;
		}

		StoryState.ScenarioState scenarioState = storyState.scenarioStates[highscoreHandler.highscore.GetScenarioNumber(-1) - 1];
		int total = Mathf.RoundToInt(highscoreHandler.highscore.GetTotalScenarioscore(-1));
		if (total > scenarioState.score)
		{
			scenarioState.score = total;
			hasDoneANewScenarioRecord = true;
		}
	}

	public void OnScenarioComplete()
	{
		Application.LoadLevel(storyscoreLevelName);
	}

	public void GoBackToMainmenu()
	{
		Application.LoadLevel("Mainmenu");
	}
}
