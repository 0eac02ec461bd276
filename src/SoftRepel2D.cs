/*
 * Pushes its rigidbody away from any trigger collider it keeps touching whose layer is in the
 * repel mask.
 */
using System;
using UnityEngine;

namespace SOLRETOR {
public class SoftRepel2D : MonoBehaviour {
	[Serializable]
	public class References {
		public Rigidbody2D rigidbody2d;
	}

	public References references = new References();
	public LayerMask repelByLayers = ~0;
	public float repelForce = 10f;

	void OnTriggerStay2D(Collider2D other) {
		// Unity still sends trigger callbacks to disabled components, hence the enabled check. The
		// mask test shifts 1 by the layer index, so layer 8 gives 256; the default ~0 accepts
		// every layer.
		if (enabled && ((1 << other.gameObject.layer) & repelByLayers.value) != 0) {
			Vector2 rd = references.rigidbody2d.transform.position - other.transform.position;
			// The force has a fixed size whatever the distance; when the two positions coincide
			// the vector is zero and there is no push.
			Vector2 force = rd.normalized * repelForce;
			references.rigidbody2d.AddForce(force);
		}
	}
}
}
