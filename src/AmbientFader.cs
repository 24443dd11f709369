using UnityEngine;

/// <summary>
/// Fades the scene's ambient light to one of its colours; the first colour is set at the start.
/// </summary>
public class AmbientFader : MonoBehaviour
{
	public Color[] ambientColors = new Color[] { Color.white };
	public float fadeDuration = 2f;

	private Color startColor;
	private Color targetColor;
	private bool isFading = false;
	private Timer fadeTimer = new Timer();

	void Start()
	{
		RenderSettings.ambientLight = ambientColors[0];
	}

	void Update()
	{
		if (isFading == false)
		{
			return;
		}

		float progress = fadeTimer.GetTotalTime() / fadeDuration;
		RenderSettings.ambientLight = Color.Lerp(startColor, targetColor, progress);
		if (progress >= 1f)
		{
			isFading = false;
		}
	}

	public void StartFading(int index)
	{
		startColor = RenderSettings.ambientLight;
		targetColor = ambientColors[index];
		fadeTimer.Restart();
		isFading = true;
	}
}
