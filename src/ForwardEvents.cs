/*
 * Passes this object's 2D trigger enter, stay and exit calls on to a target object by message,
 * with each kind switchable in the inspector.
 */
using UnityEngine;

namespace SOLRETOR {
namespace Space {
public class ForwardEvents : MonoBehaviour {
	public GameObject target;
	public bool triggerEnter2D = true;
	public bool triggerStay2D = true;
	public bool triggerExit2D = true;

	void OnTriggerEnter2D(Collider2D other) {
		if (triggerEnter2D && Check()) {
			// With DontRequireReceiver, a target that has no matching handler causes no error.
			target.SendMessage("OnTriggerEnter2D", other, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnTriggerStay2D(Collider2D other) {
		if (triggerStay2D && Check()) {
			target.SendMessage("OnTriggerStay2D", other, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnTriggerExit2D(Collider2D other) {
		if (triggerExit2D && Check()) {
			target.SendMessage("OnTriggerExit2D", other, SendMessageOptions.DontRequireReceiver);
		}
	}

	bool Check() {
		// Unity's null check is also true for a destroyed target, so forwarding stops once the
		// target is gone.
		if (target == null) {
			return false;
		}
		return true;
	}
}
}
}
