/*
 * Drives a ship module's hover and selection visuals. Its interior sprites, found by the "Ship
 * interior" tag, show while the module or its parent ship is hovered or selected. An outline shows
 * while the module is selected, hovered or about to be selected. Awake forces the first outline
 * update so the drawer starts in a known state.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SOLRETOR {
[RequireComponent(typeof(Ownership))]
[RequireComponent(typeof(Selectable))]
[RequireComponent(typeof(Hoverable))]
[RequireComponent(typeof(ModuleData))]
public class ShowModuleHoverAndSelect : MonoBehaviourExtended {
	public OutlineDrawer outlineDrawer;
	GlobalVisualSettings gvs;
	IList<SpriteRenderer> interiorSpriteRenderers;

	Selectable Selectable {
		get { return GetCachedComponent<Selectable>(isStatic:true); }
	}
	Hoverable Hoverable {
		get { return GetCachedComponent<Hoverable>(isStatic:true); }
	}
	Ownership Ownership {
		get { return GetCachedComponent<Ownership>(isStatic:true); }
	}
	ModuleData Module {
		get { return GetCachedComponent<ModuleData>(isStatic:true); }
	}
	Ship Ship {
		get { return GetCachedComponentInParent<Ship>(); }
	}

	void Awake() {
		interiorSpriteRenderers = TransformUtil.GetChildrenWithTag<SpriteRenderer>(
			this.transform, "Ship interior");
		gvs = GlobalVisualSettings.Instance;
		// The update is forced so the drawer's state gets set even when it already matches the
		// computed visibility.
		UpdateOutline(forceUpdate:true);
	}

	void Update() {
		var ship = Ship;
		bool thisIsPartOfSelectedShip = ship != null && ship.Selectable.selected;
		// The ship's unchecked hover also reveals module interiors, so hovering a ship shows the
		// insides of all its modules.
		bool partOfHoveredShip = ship != null && ship.Hoverable.UIAwareHoverUnchecked;
		bool interiorIsVisible = partOfHoveredShip || thisIsPartOfSelectedShip
			|| (Hoverable.UIAwareHover || Selectable.selected);
		for (int i = 0; i < interiorSpriteRenderers.Count; i++) {
			interiorSpriteRenderers[i].enabled = interiorIsVisible;
		}

		UpdateOutline();
	}

	void UpdateOutline(bool forceUpdate = false) {
		bool outlineIsVisible = (Selectable.selected || Hoverable.UIAwareHover || Selectable.aboutToBeSelected)
			&& !Module.IsPackedForStoring;
		// The drawer's own enabled flag serves as the last state; the color is set only on a flip
		// or a forced update, and only while the outline is visible.
		if (outlineDrawer.enabled != outlineIsVisible || forceUpdate) {
			outlineDrawer.enabled = outlineIsVisible; // speed enhancement

			if (outlineIsVisible) {
				Color outlineColor = Color.white;
				if (gvs != null) {
					// Enemy modules use the not-mine colors and stay white when they are only
					// about to be selected.
					if (Ownership.GetOwner() == Ownership.Owner.Enemy) {
						if (Selectable.selected) {
							outlineColor = gvs.notMineSelectedOutlineColor;
						} else if (Hoverable.UIAwareHover) {
							outlineColor = gvs.notMineHoverOutlineColor;
						}
					} else {
						if (Selectable.selected) {
							outlineColor = gvs.selectedOutlineColor;
						} else if (Hoverable.UIAwareHover) {
							outlineColor = gvs.hoverOutlineColor;
						} else if (Selectable.aboutToBeSelected) {
							outlineColor = gvs.aboutToBeSelectedOutlineColor;
						}
					}
				}
				outlineDrawer.SetColor(outlineColor);
			}
		}
	}
}
}
