// Stand-in for the RandomFromDistribution library: samples from shaped distributions, drawn from UnityEngine.Random so a seed reproduces them.
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public static class RandomFromDistribution {
	// Share of a normal distribution that falls between min and max.
	public enum ConfidenceLevel_e { _60 = 0, _80, _90, _95, _98, _99, _998, _999 }

	// The side of the long tail: Right puts most values near min, Left near max.
	public enum Direction_e { Right = 0, Left }

	// Half-widths in standard deviations of the central intervals of ConfidenceLevel_e.
	static readonly float[] zScores = { 0.8416f, 1.2816f, 1.6449f, 1.9600f, 2.3263f, 2.5758f, 3.0902f, 3.2905f };

	static float Clamp01(float t) { return Math.Max(0f, Math.Min(1f, t)); }

	// A value in 0..1 strictly above 0.
	static float Open() {
		float u;
		do u = Random.value; while (u <= 0f);
		return u;
	}

	// Normal around the middle of min..max with that range as the confidence interval; values outside are drawn again.
	public static float RandomRangeNormalDistribution(float min, float max, ConfidenceLevel_e confidence) {
		float mean = (min + max) * 0.5f, sigma = (max - min) * 0.5f / zScores[(int)confidence];
		while (true) {
			float g = (float)(Math.Sqrt(-2.0 * Math.Log(Open())) * Math.Cos(2.0 * Math.PI * Random.value));
			float v = mean + g * sigma;
			if (v >= min && v <= max) return v;
		}
	}

	// Density a straight line over min..max: slope 0 is uniform, +2 rises from 0 at min, -2 falls to 0 at max
	// (slopes beyond +-2 are taken as +-2).
	public static float RandomRangeLinear(float min, float max, float slope) {
		float k = Math.Max(-2f, Math.Min(2f, slope)), u = Random.value, a = 1f - k * 0.5f;
		float t = Math.Abs(k) < 1e-5f ? u : (-a + (float)Math.Sqrt(Math.Max(0f, a * a + 2f * k * u))) / k;
		return min + Clamp01(t) * (max - min);
	}

	// Density proportional to sec^2 of a rising angle, steeper with skew (0 is uniform); its inverse CDF is atan.
	public static float RandomRangeSlope(float min, float max, float skew, Direction_e direction) {
		float u = Random.value;
		float t = skew <= 0f ? u : (float)(Math.Atan(u * skew) / Math.Atan(skew));
		if (direction == Direction_e.Right) t = 1f - t;
		return min + t * (max - min);
	}

	// Exponential with rate exponent, cut to min..max (0 is uniform), by inverse CDF.
	public static float RandomRangeExponential(float min, float max, float exponent, Direction_e direction) {
		float u = Random.value;
		float t = exponent <= 0f ? u : (float)(-Math.Log(1.0 - u * (1.0 - Math.Exp(-exponent))) / exponent);
		if (direction == Direction_e.Left) t = 1f - t;
		return min + Clamp01(t) * (max - min);
	}

	// An index chosen with chance proportional to its (non-negative) weight.
	public static int RandomChoiceFollowingDistribution(List<float> probabilities) {
		float sum = 0;
		foreach (float p in probabilities) sum += p;
		float r = Random.value * sum;
		int last = 0;
		for (int i = 0; i < probabilities.Count; i++) {
			if (probabilities[i] <= 0) continue;
			last = i;
			if (r < probabilities[i]) return i;
			r -= probabilities[i];
		}
		return last;
	}
}
