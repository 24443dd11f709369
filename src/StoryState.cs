using UnityEngine;

/// <summary>
/// The story's progress as the savegame keeps it: the best score of each scenario.
/// </summary>
[System.Serializable]
public class StoryState
{
	[System.Serializable]
	public class ScenarioState
	{
		public int score = 0;
	}

	public ScenarioState[] scenarioStates = new ScenarioState[] { new ScenarioState(), new ScenarioState(), new ScenarioState() };

	public int GetTotalscore()
	{
		int total = 0;
		for (int i = 0; i < scenarioStates.Length; i++)
		{
			total += scenarioStates[i].score;
		}
		return total;
	}

	/// <summary>
	/// The score with its thousands grouped, e.g. 12,345.
	/// </summary>
	public string GetScoreAsDisplayed(int score)
	{
		return score.ToString("#,0", System.Globalization.CultureInfo.InvariantCulture);
	}
}
