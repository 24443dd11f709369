using UnityEngine;

/// <summary>
/// The pause button: stops game time and shows the pause panel.
/// </summary>
public class Pausemenu : MonoBehaviour
{
	public GameObject pausePanel;

	public void OnPauseButtonClick()
	{
		Time.timeScale = 0.0f;
		pausePanel.SetActiveRecursively(true);
	}
}
