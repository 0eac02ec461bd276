/*
 * Base for the distribution tests: it draws repetitions samples from the subclass's
 * GetRandomNumber(min, max) and tallies each rounded result in one bucket per integer. Each bucket
 * is drawn as a unit-wide cube at x equal to its integer, and the graph is rebuilt every frame
 * while update is on.
 */
using UnityEngine;

public abstract class DistributionTestScript : MonoBehaviour {
	public int repetitions = 1000;
	public int min = -25;
	public int max = 25;
	public bool update;

	GameObject graph; 

	void Start () {
		graph = CreateGraph();
	}
	
	void Update () {
		if (update) {
			Destroy(graph);
			graph =  CreateGraph();
		}
	}
	
	GameObject CreateGraph() {
		int[] counts = new int[max+1 - min];

		for (int i=0; i < counts.Length; i++) counts[i] = 0;
		for (int i=0; i < repetitions; i++) {
			float r = GetRandomNumber(min, max);
			// Subtracting min maps values to indexes: with min -25, a result of -25 lands in
			// bucket 0 and 25 lands in bucket 50.
			counts[Mathf.RoundToInt(r)-min]++;
		}

		GameObject info = new GameObject("Graph");
		info.transform.parent = transform;
		info.transform.localPosition = new Vector3(0,0,0);

		for (int i=min; i <= max; i++) {
			float j = counts[i-min] + 1;
			GameObject primi =  GameObject.CreatePrimitive(PrimitiveType.Cube);
			primi.transform.parent = info.transform;
			primi.transform.localPosition = new Vector3(i, j/2, 0);
			primi.transform.localScale = new Vector3(1, j, 1);
		}

		return info;
	}

	protected abstract float GetRandomNumber(float min, float max);
}
