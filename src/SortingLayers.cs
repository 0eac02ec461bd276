/*
 * Sets the sorting layer and order of this object's Renderer at start, and on demand from the
 * inspector context menu; without a Renderer it does nothing.
 */
using UnityEngine;

namespace SOLRETOR {
public class SortingLayers : MonoBehaviourExtended {
	[IsSortingLayer]
	public string sortingLayer;
	public int sortingOrder;

	void Start() {
		Apply();
	}

	[ContextMenu("Apply")]
	void Apply() {
		var r = GetCachedComponent<Renderer>(isStatic:true);
		if (r != null) {
			r.sortingLayerName = sortingLayer;
			r.sortingOrder = sortingOrder;
		}
	}
}
}
