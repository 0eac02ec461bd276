/*
 * Shows a module slot's interior sprites, those tagged "Ship interior" under it, while the slot or
 * its parent ship is hovered or selected, and hides them otherwise.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SOLRETOR {
[RequireComponent(typeof(Selectable))]
[RequireComponent(typeof(Hoverable))]
public class ShowModuleSlotHoverAndSelect : MonoBehaviourExtended {
	IList<SpriteRenderer> interiorSpriteRenderers;

	Selectable Selectable {
		get { return GetCachedComponent<Selectable>(isStatic:true); }
	}
	Hoverable Hoverable {
		get { return GetCachedComponent<Hoverable>(isStatic:true); }
	}

	void Awake() {
		interiorSpriteRenderers = TransformUtil.GetChildrenWithTag<SpriteRenderer>(
			this.transform, "Ship interior");
	}

	void Update() {
		// determine if we are a part of something who's mouse is over, or who's selected
		var ship = this.GetCachedComponentInParent<Ship>();
		bool thisIsPartOfSelectedShip = ship != null && ship.Selectable.selected;
		bool partOfHoveredShip = ship != null && ship.Hoverable.UIAwareHoverUnchecked;
		bool interiorIsVisible = partOfHoveredShip || thisIsPartOfSelectedShip
			|| (Hoverable.UIAwareHover || Selectable.selected);
		// Written every frame, even when the value has not changed.
		for (int i = 0; i < interiorSpriteRenderers.Count; i++) {
			interiorSpriteRenderers[i].enabled = interiorIsVisible;
		}
	}
}
}
