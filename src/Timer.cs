using UnityEngine;

/// <summary>
/// Counts the seconds of game time (Time.time, so it stands still while the game is paused) since
/// the last Restart.
/// </summary>
[System.Serializable]
public class Timer
{
	private float startTime = 0.0f;

	public void Restart()
	{
		startTime = Time.time;
	}

	public float GetTotalTime()
	{
		return Time.time - startTime;
	}
}
