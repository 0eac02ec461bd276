/*
 * Activates a star's selection visualizer object while the star is selected or hovered, and
 * deactivates it otherwise.
 */
using UnityEngine;

namespace SOLRETOR {
[RequireComponent(typeof(Selectable))]
[RequireComponent(typeof(Hoverable))]
public class ShowStarHoverAndSelect : MonoBehaviourExtended {
	public GameObject selectedVisualizer;

	Selectable Selectable {
		get { return GetCachedComponent<Selectable>(isStatic:true); }
	}
	Hoverable Hoverable {
		get { return GetCachedComponent<Hoverable>(isStatic:true); }
	}

	void Start() {
		// Hidden at start; Update only calls SetActive when the wanted state differs from the
		// current one.
		selectedVisualizer.SetActive(false);
	}

	void Update() {
		bool outlineIsVisible = Selectable.selected || Hoverable.dragAndUIAwareHover;
		if (selectedVisualizer.activeSelf!=outlineIsVisible) {
			selectedVisualizer.SetActive(outlineIsVisible);
		}
	}
}
}
