/*
 * Feeds the inherited histogram with RandomRangeLinear samples tilted by slope.
 */
using UnityEngine;

public class LinearTestScript : DistributionTestScript {
	public float slope = 1;

	protected override float GetRandomNumber(float min, float max) {
		return RandomFromDistribution.RandomRangeLinear(min, max, slope);
	}
}
