/*
 * Pulls a float toward a target by an amount read from an animation curve, keyed on their distance
 * as a fraction of the radius; points beyond the radius stay where they are unless outside-bounds
 * attraction is on.
 */
using UnityEngine;

public class CurveFloatAttracter : IAttracter<float, float>
{
	protected AnimationCurve _attractionCurve;
	protected bool _attractOutsideCurveBounds;
	protected float _radius;

	public CurveFloatAttracter(AnimationCurve attractionCurve, float radius, bool attractOutsideCurveBounds = false)
	{
		_attractionCurve = attractionCurve;
		_radius = radius;
		_attractOutsideCurveBounds = attractOutsideCurveBounds;
	}

	public float Attraction(float attractionPoint, float attractedPoint)
	{
		float attractionRatio = Distance(attractionPoint, attractedPoint) / _radius;

		// The negated comparisons also reject NaN, as with radius 0 and equal points; radius 2,
		// points 0 and 1 give ratio 0.5, and a curve value of 0.2 then yields 0.8.
		if (_attractOutsideCurveBounds == false && (!(attractionRatio >= 0f) || !(attractionRatio <= 1f)))
			return attractedPoint;

		return Mathf.LerpUnclamped(attractedPoint, attractionPoint, _attractionCurve.Evaluate(attractionRatio));
	}

	public float Distance(float a, float b)
	{
		return Mathf.Abs(a - b);
	}
}
