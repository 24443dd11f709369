using UnityEngine;

/// <summary>
/// Shows the scenario's total score, and its improvement over the best one when it has improved,
/// with the Animation clips on its object and the improvement label's object; tells the ScenarioHandler when its display time has run.
/// </summary>
public class ScenarioscoreDisplayer : MonoBehaviour
{
	public UILabel scoreLabel;
	public UILabel improvedLabel;
	public string showAni = "ScenarioscoreShow";
	public string improvedAni = "ScenarioscoreImproved";
	public float displayTime = 4f;
	public bool scenarioscoreHasImproved = false;
	public int improvedScenarioscore = 0;

	private bool isAnimating = false;
	private Timer displayTimer = new Timer();

	void Update()
	{
		if (isAnimating && displayTimer.GetTotalTime() >= displayTime)
		{
			isAnimating = false;

			ScenarioHandler scenarioHandler = FindObjectOfType(typeof(ScenarioHandler)) as ScenarioHandler;
			if (scenarioHandler != null)
			{
				scenarioHandler.OnScenarioscoreDone();
			}
		}
	}

	public void StartAnimation()
	{
		HighscoreHandler highscoreHandler = FindObjectOfType(typeof(HighscoreHandler)) as HighscoreHandler;
		if (highscoreHandler != null)
		{
			scoreLabel.text = Mathf.RoundToInt(highscoreHandler.highscore.GetTotalScenarioscore(-1)).ToString();
		}
		animation.Play(showAni);

		string message = "Scenarioscore: " + scoreLabel.text;
		if (scenarioscoreHasImproved)
		{
			improvedLabel.text = "+" + improvedScenarioscore;
			improvedLabel.animation.Play(improvedAni);
			message += " (" + improvedLabel.text + ")";
		}
		Debug.Log(message);

		displayTimer.Restart();
		isAnimating = true;
	}
}
