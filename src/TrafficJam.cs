using UnityEngine;

/// <summary>
/// A row of cars on the road; its collider spans the stretch where the car is slowed down.
/// </summary>
public class TrafficJam : MonoBehaviour
{
	public class Interval
	{
		public float beginX;
		public float endX;
	}

	public int numCars = 3;

	public Interval GetInterval()
	{
		Interval interval = new Interval();
		Bounds bounds = collider.bounds;
		interval.beginX = bounds.min.x;
		interval.endX = bounds.max.x;
		return interval;
	}
}
