using UnityEngine;

/// <summary>
/// Base of the splines: the point types, the wrap modes (see SplineUtil.WrapPosition) and an
/// iterator that walks the curve by distance.
/// </summary>
[System.Serializable]
public abstract class BaseSpline
{
	public enum SplinePointType { Smooth, Bezier }

	public enum SplineWrapMode { Once, Loop, PingPong, Repeat }

	/// <summary>
	/// Walks the spline by distance, from the start or back from the end.
	/// </summary>
	public class SplineIterator
	{
		private BaseSpline spline;
		private float position;
		private bool reverse;

		public SplineIterator(BaseSpline spline, bool reverse)
		{
			this.spline		= spline;
			this.reverse	= reverse;
			position		= reverse ? spline.Length : 0.0f;
		}

		public Vector3 GetPosition()
		{
			return spline.GetPositionOnLength(position);
		}

		public void Iterate(float distance)
		{
			position	+= reverse ? -distance : distance;
			position	= SplineUtil.WrapPosition(spline.wrapMode, position, spline.Length);
		}
	}

	public SplineWrapMode wrapMode = SplineWrapMode.Once;

	public abstract float Length { get; }

	public abstract Vector3 GetPositionOnLength(float distance);

	public SplineIterator GetIterator()
	{
		return new SplineIterator(this, false);
	}

	public SplineIterator GetReverseIterator()
	{
		return new SplineIterator(this, true);
	}
}
