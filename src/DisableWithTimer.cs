/*
 * After StartTimer, Update deactivates the GameObject and its children once the timer's total
 * reaches time; AbortTimer cancels this, and restarting resets the count.
 */
using UnityEngine;

public class DisableWithTimer : MonoBehaviour
{
	private bool isActive = false;
	private Timer timer = new Timer();

	public float time = 5.0f;

	public bool IsActive
	{
		get { return isActive; }
	}

	void Update()
	{
		if (!this.isActive)
			return;

		if (this.timer.GetTotalTime() >= this.time)
		{
			this.isActive = false;
			gameObject.SetActiveRecursively(false);
		}
	}

	public void StartTimer()
	{
		this.isActive = true;
		this.timer.Restart();
	}

	public void AbortTimer()
	{
		this.isActive = false;
	}
}
