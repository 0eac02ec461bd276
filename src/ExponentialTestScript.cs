/*
 * Feeds the inherited histogram with RandomRangeExponential samples, shaped by the exponent and
 * direction fields.
 */
using UnityEngine;

public class ExponentialTestScript : DistributionTestScript {
	public RandomFromDistribution.Direction_e direction;
	public float exponent = 2;

	protected override float GetRandomNumber(float min, float max) {
		return RandomFromDistribution.RandomRangeExponential(min, max, exponent, direction);
	}

}
