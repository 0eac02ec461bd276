/*
 * Rebuilds the WorldRules warp graph from the scene's stars, reusing and clearing any existing
 * graph. Each star gets one edge, or two with probability connectivity, to the nearest stars it
 * isn't yet linked to. EnsureReachability then runs before the graph is stored back.
 */
using QuikGraph;
using HutongGames.PlayMaker;
using SOLRETOR.Space;
using UnityEngine;
using System.Collections.Generic;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction {

[ActionCategory("SOLRETOR")]
[Tooltip("...")]
public partial class CreateWarpMap : FsmStateAction {
	[HasFloatSlider(0.0f, 1.0f)]
	public FsmFloat connectivity;		// 0 is linear, 1 is fully connected


	public CreateWarpMap() {
	}
	
	public override void OnEnter() {
		Finish();

		WorldRules rules = WorldRules.Instance;
		if(rules == null) {
			return;
		}

		UndirectedGraph<GameObject, Edge<GameObject>> g = rules.warpMap;
		if(g == null) {
			// false disallows parallel edges, so AddEdge returns false for an already linked pair
			// and the search moves to the next-nearest star.
			g = new UndirectedGraph<GameObject, Edge<GameObject>>(false);
		}
		else {
			g.Clear();
		}
		List<GameObject> stars = new List<GameObject>(GameObject.FindGameObjectsWithTag("Star"));
		g.AddVertexRange(stars);

		foreach(GameObject star in g.Vertices) {
			// Connectivity 0.3 gives two edges with about 30% chance.
			int count = Random.value > connectivity.Value ? 1 : 2;

			for(int c = count; c > 0; --c) {
				Vector2 starPos = star.transform.position;
				stars.Sort((a, b) => Vector2.Distance(a.transform.position, starPos).CompareTo(Vector2.Distance(b.transform.position, starPos)));
				for(int c2 = 0; c2 < stars.Count; ++c2) {
					GameObject other = stars[c2];
					if(other != star && g.AddEdge(new Edge<GameObject>(star, other))) {
						break;
					}
				}	// won't be able to add edge when there's no connection available
			}
		}

		EnsureReachability(g);

		rules.warpMap = g;
	}

	static double UnitEdgeWeight<T>(Edge<T> e) {
		return 1;
	}
}
}
