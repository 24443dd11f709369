using UnityEngine;

/// <summary>
/// Shows the scenario's total score, and its improvement over the best one when it has improved,
/// with the Animation clips on its object and the improvement label's object; tells the ScenarioHandler when its display time has run.
/// </summary>
public class ScenarioscoreDisplayer : ScoreDisplayer
{
	public UILabel improvedLabel;
	public string showAni = "ScenarioscoreShow";
	public string improvedAni = "ScenarioscoreImproved";
	public float displayTime = 4f;
	public bool scenarioscoreHasImproved = false;
	public int improvedScenarioscore = 0;

	protected override void OnDisplayDone(ScenarioHandler scenarioHandler)
	{
		scenarioHandler.OnScenarioscoreDone();
	}

	public void StartAnimation()
	{
		HighscoreHandler highscoreHandler = FindObjectOfType(typeof(HighscoreHandler)) as HighscoreHandler;
		if (highscoreHandler != null)
		{
			scoreLabel.text = Mathf.RoundToInt(highscoreHandler.highscore.GetTotalScenarioscore(-1)).ToString();
		}
		StartDisplay(showAni, displayTime);

		string message = "Scenarioscore: " + scoreLabel.text;
		if (scenarioscoreHasImproved)
		{
			improvedLabel.text = "+" + improvedScenarioscore;
			improvedLabel.animation.Play(improvedAni);
			message += " (" + improvedLabel.text + ")";
		}
		Debug.Log(message);
	}
}
