// The other half of CreateWarpMap: joins the separate clusters of the warp map so every star reaches every other.
using QuikGraph;
using QuikGraph.Algorithms;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace SOLRETOR.PlaymakerAction {

public partial class CreateWarpMap {
	// Links the closest pair of stars between the first star's cluster and the rest, until none is left out.
	static void EnsureReachability(UndirectedGraph<GameObject, Edge<GameObject>> g) {
		if(g.VertexCount == 0) {
			return;
		}
		GameObject root = g.Vertices.First();
		while(true) {
			TryFunc<GameObject, IEnumerable<Edge<GameObject>>> pathTo = g.ShortestPathsDijkstra(UnitEdgeWeight, root);
			List<GameObject> reached = new List<GameObject>();
			List<GameObject> left = new List<GameObject>();
			foreach(GameObject star in g.Vertices) {
				IEnumerable<Edge<GameObject>> path;
				if(star == root || pathTo(star, out path)) {
					reached.Add(star);
				}
				else {
					left.Add(star);
				}
			}
			if(left.Count == 0) {
				return;
			}

			GameObject from = null, to = null;
			float best = float.MaxValue;
			foreach(GameObject a in reached) {
				foreach(GameObject b in left) {
					float d = Vector2.Distance(a.transform.position, b.transform.position);
					if(d < best) {
						best = d;
						from = a;
						to = b;
					}
				}
			}
			g.AddEdge(new Edge<GameObject>(from, to));
		}
	}
}
}
