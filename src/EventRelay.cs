/*
 * Turns this object's 2D trigger enter, stay and exit callbacks into C# events that other scripts
 * can subscribe to, with one inspector flag per event to mute it.
 */
using System;
using UnityEngine;

namespace SOLRETOR {
namespace Space {
public class EventRelay : MonoBehaviour {

	public event Action<Collider2D> TriggerEnter2D;
	public event Action<Collider2D> TriggerStay2D;
	public event Action<Collider2D> TriggerExit2D;

	public bool relayTriggerEnter2D = true;
	public bool relayTriggerStay2D = true;
	public bool relayTriggerExit2D = true;

	void OnTriggerEnter2D(Collider2D other) {
		// An event is raised only when it has at least one subscriber and its relay flag is on;
		// otherwise the callback does nothing.
		if (TriggerEnter2D != null && relayTriggerEnter2D) {
			TriggerEnter2D(other);
		}
	}
	void OnTriggerStay2D(Collider2D other) {
		if (TriggerStay2D != null && relayTriggerStay2D) {
			TriggerStay2D(other);
		}
	}
	void OnTriggerExit2D(Collider2D other) {
		if (TriggerExit2D != null && relayTriggerExit2D) {
			TriggerExit2D(other);
		}
	}
}
}
}
