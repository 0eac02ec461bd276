/*
 * Feeds the inherited histogram with RandomRangeSlope samples, shaped by the skew and direction
 * fields.
 */
using UnityEngine;

public class CurveTestScript : DistributionTestScript {
	public RandomFromDistribution.Direction_e direction;
	public float skew = 5;

	protected override float GetRandomNumber(float min, float max) {
		return RandomFromDistribution.RandomRangeSlope(min, max, skew, direction);
	}
}
