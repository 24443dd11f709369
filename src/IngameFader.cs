using UnityEngine;

/// <summary>
/// Fades a full-screen black Billboard out of view (fadeIn: the scene appears) or into view
/// (fadeOut: the screen goes black).
/// </summary>
public class IngameFader : MonoBehaviour
{
	public enum FadeDirection
	{
		fadeIn,
		fadeOut
	}

	public Billboard billboard;
	public float fadeDuration = 1f;

	private float startAlpha;
	private float targetAlpha;
	private bool isFading = false;
	private Timer fadeTimer = new Timer();

	void Update()
	{
		if (isFading == false)
		{
			return;
		}

		float progress = Mathf.Clamp01(fadeTimer.GetTotalTime() / fadeDuration);
		billboard.color = new Color(0f, 0f, 0f, Mathf.Lerp(startAlpha, targetAlpha, progress));
		if (progress >= 1f)
		{
			isFading = false;
		}
	}

	/// <summary>
	/// fromStart begins at the fade's own start (black for fadeIn, clear for fadeOut) instead of the
	/// billboard's present alpha.
	/// </summary>
	public void StartFading(FadeDirection direction, bool fromStart)
	{
		targetAlpha = (direction == FadeDirection.fadeIn) ? 0f : 1f;
		startAlpha = fromStart ? 1f - targetAlpha : billboard.color.a;
		billboard.color = new Color(0f, 0f, 0f, startAlpha);
		fadeTimer.Restart();
		isFading = true;
	}
}
