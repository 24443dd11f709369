using UnityEngine;

/// <summary>
/// The "push to start" prompt; it fades with the legacy Animation clips on its object.
/// </summary>
public class PushToStart : MonoBehaviour
{
	public string fadeInAni = "PushToStartFadeIn";
	public string fadeOutAni = "PushToStartFadeOut";

	public void FadeIn()
	{
		animation.Play(fadeInAni);
	}

	public void FadeOut()
	{
		animation.Play(fadeOutAni);
	}
}
