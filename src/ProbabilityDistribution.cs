using UnityEngine;
using System.Collections.Generic;

public class ProbabilityDistributionException: System.Exception {
	public ProbabilityDistributionException(string msg): base(msg){}
}

/// <summary>
/// Serializable so a component can edit it inline. Which fields matter depends on type.
/// </summary>
[System.Serializable]
public class ProbabilityDistribution
{

	#region Internal types
	
	public enum Type
	{
		RandomRange,
		Normal,
		Linear,
		Sec2,
		Exp,
		Buckets
	}
	
	[System.Serializable]
	public class Bucket {
		public float minValue;
		/// <summary>
		/// Relative weight of this bucket against the others when one is picked.
		/// </summary>
		[Range(0f,1f)]
		public float likelyhood = 1;
		public float maxValue = 1;
	}

	public class EditorData {
		public bool visualizeFoldout;
		public Texture2D visualizingTexture;
		public int sampleCount = 1000;
		public int width = 100;
		public int height = 100;
	}
	
	#endregion

	#region Public data
	
	public Type type;

	#region Buckets

	public Bucket[] buckets = new Bucket[0];
	
	#endregion

	#region Normal distribution (normal/rna)
	public RandomFromDistribution.ConfidenceLevel_e normalConfidence;
	#endregion

	#region Linear distribution

	public float linearSlope = 1;
	public RandomFromDistribution.Direction_e slopeDir;
	#endregion
	
	#region Sec2 distribution -- skew and direction of exp skew
	public float sec2Skew = 1f;
	#endregion

	#region Exp distribution

	public float expExponent = 1.0f;

	#endregion

	#region RandomRange, Normal, Linear, Sec2, Exp

	public float minValue = 0;
	public float maxValue = 1f;

	#endregion

	#endregion

	#region Public API
	
	/// <summary>
	/// Get random float number chosen from the distribution
	/// </summary>
	public float GetRandomFloat ()
	{
		switch (type) {
		case Type.RandomRange:
			// Random.Range with floats can return both minValue and maxValue.
			return Random.Range (minValue, maxValue);
		case Type.Normal:
			return RandomFromDistribution.RandomRangeNormalDistribution (minValue, maxValue, normalConfidence);
		case Type.Linear:
			// Left keeps the slope, any other direction negates it. A slope of 2 with Right passes
			// -2.
			return RandomFromDistribution.RandomRangeLinear (minValue, maxValue, linearSlope*(slopeDir == RandomFromDistribution.Direction_e.Left ? 1 : -1));
		case Type.Sec2:
			return RandomFromDistribution.RandomRangeSlope (minValue, maxValue, sec2Skew, slopeDir);
		case Type.Exp:
			return RandomFromDistribution.RandomRangeExponential(minValue, maxValue, expExponent, slopeDir);
		case Type.Buckets:
			int b = GetBucketIndex ();
			// The value is uniform within the chosen bucket's own range.
			return Random.Range (buckets[b].minValue, buckets[b].maxValue);
		}
		return 0;
	}

	/// <summary>
	/// Same as RandomData's GetRandomFloat rounded to an integer value
	/// </summary>
	public int GetRandomInt ()
	{
		// Mathf.RoundToInt rounds halves to even: 2.5 gives 2, 3.5 gives 4.
		return Mathf.RoundToInt (GetRandomFloat ());
	}

	/// <summary>
	/// Get index of a bucket chosen from the distribution.
	/// </summary>
	public int GetBucketIndex ()
	{
		// The Buckets type throws here when no buckets are configured.
		if (buckets.Length <= 0) {
			throw new ProbabilityDistributionException ("No buckets set");
		}
		float[] chances = new float[buckets.Length];
		for (int i=0; i<buckets.Length; i++) {
			chances [i] = buckets [i].likelyhood;
		}
		return RandomFromDistribution.RandomChoiceFollowingDistribution (new List<float> (chances));
	}

	/// <summary>
	/// Get minimal possible random value. Only really works for RandomRange, Linear, Sec2 and Exp distributions
	/// </summary>
	/// <value>The random value range minimum.</value>
	public float MinRandomValue {
		get {
			// Buckets [2,5] and [0,3] give a minimum of 0 and a maximum of 5. Other types return
			// the minValue field unchanged.
			if (type != Type.Buckets || buckets.Length == 0) {
				return minValue;
			} else {
				float minBucketValue = float.PositiveInfinity;
				for (int i=0;i<buckets.Length;i++) {
					if (buckets [i].minValue < minBucketValue) {
						minBucketValue = buckets [i].minValue;
					}
				}
				return minBucketValue;
			}
		}
	}

	/// <summary>
	/// Get maximal possible random value. Only really works for RandomRange, Linear, Sec2 and Exp distributions
	/// </summary>
	/// <value>The random value range maximum.</value>
	public float MaxRandomValue {
		get {
			if (type != Type.Buckets || buckets.Length == 0) {
				return maxValue;
			} else {
				float maxBucketValue = float.NegativeInfinity;
				for (int i=0;i<buckets.Length;i++) {
					if (buckets [i].maxValue > maxBucketValue) {
						maxBucketValue = buckets [i].maxValue;
					}
				}
				return maxBucketValue;
			}
		}
	}
	#endregion

	#region Editor only

	/// <summary>
	/// A property, so Unity does not serialize it and editor data is not saved.
	/// </summary>
	public EditorData editorData { get; set; }
	
	#endregion

}
