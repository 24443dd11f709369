using UnityEngine;

/// <summary>
/// Holds one BezierSpline in the scene.
/// </summary>
public class BezierSplineComponent : MonoBehaviour
{
	private BezierSpline spline = new BezierSpline();

	public BezierSpline Spline
	{
		get { return spline; }
	}
}
