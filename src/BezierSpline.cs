using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A cubic Bezier spline through its points. Each point has two handles relative to it; Build
/// gives Smooth points their handles from their neighbours and measures the curve.
/// </summary>
[System.Serializable]
public class BezierSpline : BaseSpline
{
	[System.Serializable]
	public class BezierSplinePoint
	{
		public Vector3 m_point;
		public Vector3 m_prevctrl;
		public Vector3 m_nextctrl;
		public SplinePointType m_type = SplinePointType.Smooth;

		public BezierSplinePoint()
		{
		}

		public BezierSplinePoint(Vector3 point, Vector3 prevctrl, Vector3 nextctrl, SplinePointType type)
		{
			m_point		= point;
			m_prevctrl	= prevctrl;
			m_nextctrl	= nextctrl;
			m_type		= type;
		}
	}

	// Samples per segment for measuring the curve.
	private const int stepsPerSegment = 16;

	public List<BezierSplinePoint> m_points = new List<BezierSplinePoint>();

	private float length = 0.0f;
	// Distance from the start at each sample; sample k lies in segment k / stepsPerSegment.
	private float[] sampleDistances;

	public override float Length
	{
		get { return length; }
	}

	public void AppendPoint(Vector3 point, SplinePointType type)
	{
		m_points.Add(new BezierSplinePoint(point, Vector3.zero, Vector3.zero, type));
	}

	public void RemoveAllPoints()
	{
		m_points.Clear();
		Build();
	}

	public void Build()
	{
		int count	= m_points.Count;

		// Smooth points get Catmull-Rom handles: a sixth of the way between their neighbours.
		for (int i = 0; i < count; i++)
		{
			BezierSplinePoint p	= m_points[i];
			if (p.m_type != SplinePointType.Smooth)
			{
				continue;
			}
			Vector3 prev		= m_points[GetNeighbourIndex(i - 1)].m_point;
			Vector3 next		= m_points[GetNeighbourIndex(i + 1)].m_point;
			Vector3 tangent		= (next - prev) / 6.0f;
			p.m_prevctrl		= -tangent;
			p.m_nextctrl		= tangent;
		}

		// Measure the curve.
		int segments		= GetSegmentCount();
		sampleDistances		= new float[segments * stepsPerSegment + 1];
		length				= 0.0f;
		Vector3 last		= segments > 0 ? m_points[0].m_point : Vector3.zero;
		for (int k = 1; k < sampleDistances.Length; k++)
		{
			Vector3 pos			= GetSegmentPosition((k - 1) / stepsPerSegment, (float)((k - 1) % stepsPerSegment + 1) / stepsPerSegment);
			length				+= Vector3.Distance(last, pos);
			sampleDistances[k]	= length;
			last				= pos;
		}
	}

	public override Vector3 GetPositionOnLength(float distance)
	{
		if (m_points.Count == 0)
		{
			return Vector3.zero;
		}
		if (sampleDistances == null || sampleDistances.Length < 2)
		{
			return m_points[0].m_point;
		}

		distance	= Mathf.Clamp(distance, 0.0f, length);

		// The sample interval [k, k+1] that holds the distance.
		int k		= 0;
		while (k < sampleDistances.Length - 2 && sampleDistances[k + 1] < distance)
		{
			k++;
		}

		float span	= sampleDistances[k + 1] - sampleDistances[k];
		float f		= span > 0.0f ? (distance - sampleDistances[k]) / span : 0.0f;

		return GetSegmentPosition(k / stepsPerSegment, (k % stepsPerSegment + f) / stepsPerSegment);
	}

	private int GetSegmentCount()
	{
		if (m_points.Count < 2)
		{
			return 0;
		}
		return wrapMode == SplineWrapMode.Loop ? m_points.Count : m_points.Count - 1;
	}

	private int GetNeighbourIndex(int index)
	{
		if (wrapMode == SplineWrapMode.Loop)
		{
			return SplineUtil.WrapIndex(index, m_points.Count);
		}
		return SplineUtil.ClampIndex(index, m_points.Count);
	}

	private Vector3 GetSegmentPosition(int segment, float t)
	{
		BezierSplinePoint p0	= m_points[segment];
		BezierSplinePoint p1	= m_points[GetNeighbourIndex(segment + 1)];

		Vector3 c0		= p0.m_point + p0.m_nextctrl;
		Vector3 c1		= p1.m_point + p1.m_prevctrl;
		float u			= 1.0f - t;

		return p0.m_point * (u * u * u) + c0 * (3.0f * u * u * t) + c1 * (3.0f * u * t * t) + p1.m_point * (t * t * t);
	}
}
