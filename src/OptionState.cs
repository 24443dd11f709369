using UnityEngine;

/// <summary>
/// The player's options, found in the scene by the car (vibration on a hard landing).
/// </summary>
public class OptionState : MonoBehaviour
{
	[System.Serializable]
	public class Options
	{
		public bool vibration = true;
	}

	public Options options = new Options();
}
