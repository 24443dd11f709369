using UnityEngine;

/// <summary>
/// The fuel gauge: full at a level's start, it empties over the level's total time while counting
/// and tells the ScenarioHandler when it is empty, once a level. Fades with the Animation clips on its object.
/// </summary>
public class FuelIndicator : MonoBehaviour
{
	public string fadeInAni = "FuelIndicatorFadeIn";
	public string fadeOutAni = "FuelIndicatorFadeOut";
	public float fillAmount = 1f;	// share of fuel left, 0..1

	private float totalTime = 1f;
	private bool isCounting = false;
	private bool timeOverWasReported = false;

	void Update()
	{
		if (isCounting == false)
		{
			return;
		}

		fillAmount = Mathf.Max(fillAmount - Time.deltaTime / totalTime, 0f);
		if (fillAmount <= 0f && timeOverWasReported == false)
		{
			timeOverWasReported = true;

			ScenarioHandler scenarioHandler = FindObjectOfType(typeof(ScenarioHandler)) as ScenarioHandler;
			if (scenarioHandler != null)
			{
				scenarioHandler.OnTimeOver();
			}
		}
	}

	public void ResetForNewLevel(float totalTime)
	{
		this.totalTime = totalTime;
		fillAmount = 1f;
		isCounting = false;
		timeOverWasReported = false;
	}

	public void StartCounting()
	{
		isCounting = true;
	}

	public void StopCounting()
	{
		isCounting = false;
	}

	public void FillIndicator(float amount)
	{
		fillAmount = Mathf.Clamp01(fillAmount + amount);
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
