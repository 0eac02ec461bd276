/*
 * Draws a histogram of repeated weighted picks from the distribution array. Each pick is rounded
 * to an index and counted, and each count becomes a cube whose height is the count plus one. The
 * graph is built on Start and rebuilt every frame while update is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class CustomPDFTestScript : MonoBehaviour {
	public float[] distribution; //Distribution from which to choose, weights don't need to sum to one
	public int repetitions = 1000;
	public int width = 25;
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
		int[] counts = new int[distribution.Length];

		for (int i=0; i < counts.Length; i++) counts[i] = 0;
		for (int i=0; i < repetitions; i++) {
			float r = GetRandomNumber();
			// The pick is used as an index, so its rounded value must lie in
			// 0..distribution.Length-1 or the array access throws.
			counts[Mathf.RoundToInt(r)]++;
		}

		GameObject info = new GameObject("Graph");
		info.transform.parent = transform;
		info.transform.localPosition = new Vector3(0,0,0);

		for (int i=0; i < distribution.Length; i++) {
			// The added one keeps empty buckets visible: 7 hits gives height 8, centred at y=4 so
			// the base sits on zero.
			float j = counts[i] + 1;
			GameObject primi =  GameObject.CreatePrimitive(PrimitiveType.Cube);
			primi.transform.parent = info.transform;
			primi.transform.localPosition = new Vector3(i*width, j/2, 0);
			primi.transform.localScale = new Vector3(width, j, 1);
		}

		return info;
	}

	protected float GetRandomNumber() {
		return RandomFromDistribution.RandomChoiceFollowingDistribution(new List<float>(distribution));
	}


}
