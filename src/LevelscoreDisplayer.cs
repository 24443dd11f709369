using UnityEngine;

/// <summary>
/// Shows the finished level's score (its points and the bags on the roof) with the Animation clip
/// on its object, and tells the ScenarioHandler when its display time has run.
/// </summary>
public class LevelscoreDisplayer : ScoreDisplayer
{
	public UILabel bagsLabel;
	public string showAni = "LevelscoreShow";
	public float displayTime = 3f;

	protected override void OnDisplayDone(ScenarioHandler scenarioHandler)
	{
		scenarioHandler.OnLevelscoreDone();
	}

	public void StartAnimation()
	{
		HighscoreHandler highscoreHandler = FindObjectOfType(typeof(HighscoreHandler)) as HighscoreHandler;
		if (highscoreHandler != null)
		{
			Highscore.Levelscore levelscore = highscoreHandler.highscore.GetLevelscore(-1, -1);
			scoreLabel.text = Mathf.RoundToInt(levelscore.points).ToString();
			bagsLabel.text = Mathf.RoundToInt(levelscore.bagsOnRoof).ToString();
			Debug.Log("Levelscore: " + scoreLabel.text + " points, " + bagsLabel.text + " bags on the roof");
		}

		StartDisplay(showAni, displayTime);
	}
}
