using UnityEngine;

/// <summary>
/// Base of the level and scenario score displayers: plays a show clip on its object and, when the
/// display time has run, hands on to the ScenarioHandler through OnDisplayDone.
/// </summary>
public abstract class ScoreDisplayer : MonoBehaviour
{
	public UILabel scoreLabel;

	private float displayDuration = 0f;
	private bool isAnimating = false;
	private Timer displayTimer = new Timer();

	protected abstract void OnDisplayDone(ScenarioHandler scenarioHandler);

	void Update()
	{
		if (isAnimating && displayTimer.GetTotalTime() >= displayDuration)
		{
			isAnimating = false;

			ScenarioHandler scenarioHandler = FindObjectOfType(typeof(ScenarioHandler)) as ScenarioHandler;
			if (scenarioHandler != null)
			{
				OnDisplayDone(scenarioHandler);
			}
		}
	}

	protected void StartDisplay(string showAni, float displayTime)
	{
		animation.Play(showAni);
		displayDuration = displayTime;
		displayTimer.Restart();
		isAnimating = true;
	}
}
