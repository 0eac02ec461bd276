using UnityEngine;

public class ProbabilityDistributionTests : MonoBehaviour {

	public ProbabilityDistribution probabilityDistribution;

	// Update is called once per frame
	void Update () {
		// Logs one sample per frame to inspect the configured distribution.
		Debug.Log(probabilityDistribution.GetRandomFloat());
	}
}
