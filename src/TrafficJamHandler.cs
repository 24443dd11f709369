using UnityEngine;

/// <summary>
/// Knows the traffic jams of the current level objects.
/// </summary>
public class TrafficJamHandler : MonoBehaviour
{
	private TrafficJam[] trafficJams = new TrafficJam[0];

	public TrafficJam[] TrafficJams
	{
		get { return trafficJams; }
	}

	public void SearchTrafficJams()
	{
		trafficJams = FindObjectsOfType(typeof(TrafficJam)) as TrafficJam[];
	}
}
