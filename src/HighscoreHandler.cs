using UnityEngine;

/// <summary>
/// Keeps the scenario's Highscore: adds the points reported during a level, notes the bags still on
/// the car's roof, and shows the score on its label. Fades with the Animation clips on its object.
/// </summary>
public class HighscoreHandler : MonoBehaviour
{
	public Highscore highscore = new Highscore();
	public string highscoreDisplayerName = "HighscoreLabel";
	public string fadeInAni = "HighscoreFadeIn";
	public string fadeOutAni = "HighscoreFadeOut";

	private UILabel highscoreDisplayer;
	private CharacterController characterController;

	void Update()
	{
		if (characterController == null)
		{
			characterController = FindObjectOfType(typeof(CharacterController)) as CharacterController;
		}
		if (characterController != null)
		{
			highscore.GetLevelscore(-1, -1).bagsOnRoof = characterController.CurrentLifeCount;
		}

		if (highscoreDisplayer != null)
		{
			highscoreDisplayer.text = Mathf.RoundToInt(highscore.GetTotalScenarioscore(-1)).ToString();
		}
	}

	public void AddScore(Highscore.AddScoreKind kind, float points)
	{
		highscore.GetLevelscore(-1, -1).points += points;
	}

	public void GoToNextLevel()
	{
		highscore.currentLevel++;
	}

	/// <summary>
	/// Gives every level of the scenario its bonus for the bags that stayed on the roof.
	/// </summary>
	public void UpdateScenarioBonusscores(int scenario)
	{
		for (int i = 0; i < highscore.levelscores.Count; i++)
		{
			Highscore.Levelscore levelscore = highscore.levelscores[i];
			levelscore.bonus = highscore.GetDestinedScorepoints(Highscore.AddScoreKind.bagOnRoof,
			                                                   Mathf.RoundToInt(levelscore.bagsOnRoof));
		}
	}

	public void SearchHighscoreDisplayer()
	{
		GameObject displayer = GameObject.Find(highscoreDisplayerName);
		if (displayer != null)
		{
			highscoreDisplayer = displayer.GetComponent<UILabel>();
		}
	}

	public void FadeIn()
	{
		animation.Play(fadeInAni);
	}

	public void FadeOut()
	{
		animation.Play(fadeOutAni);
	}
}
