/*
 * Swaps a ship between showing its interior and its exterior sprites, and draws its outline. Awake
 * gathers the sprites once by the "Ship interior" and "Ship exterior" tags and forces the first
 * outline update. Each frame, Update first flips the sprites so the interior shows only while the
 * ship is hovered (unchecked) or selected, with the exterior as its exact opposite, and then
 * refreshes the outline.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SOLRETOR {
[RequireComponent(typeof(Ownership))]
[RequireComponent(typeof(Selectable))]
[RequireComponent(typeof(Hoverable))]
public class ShowShipHoverAndSelect : MonoBehaviourExtended {
	public OutlineDrawer outlineDrawer;
	GlobalVisualSettings gvs;
	IList<SpriteRenderer> interiorSpriteRenderers;
	IList<SpriteRenderer> exteriorSpriteRenderers;
	IList<Selectable> shipSelectables;

	Selectable Selectable {
		get { return GetCachedComponent<Selectable>(isStatic:true); }
	}
	Hoverable Hoverable {
		get { return GetCachedComponent<Hoverable>(isStatic:true); }
	}
	Ownership Ownership {
		get { return GetCachedComponent<Ownership>(isStatic:true); }
	}

	void Awake() {
		interiorSpriteRenderers = TransformUtil.GetChildrenWithTag<SpriteRenderer>(
			this.transform, "Ship interior");
		exteriorSpriteRenderers = TransformUtil.GetChildrenWithTag<SpriteRenderer>(
			this.transform, "Ship exterior");
		gvs = GlobalVisualSettings.Instance;
		UpdateOutline(forceUpdate:true);
	}

	void Update() {
		UpdateSpriteRenderers();

		UpdateOutline();
	}

	void UpdateSpriteRenderers() {
		// ensure we're not in the middle of Awake for example, of if we do not have spriterenderers,
		// e.g. this script is attached on ship stuff like the freighter
		if (this.interiorSpriteRenderers == null || this.exteriorSpriteRenderers == null) {
			return;
		}

		// Interior and exterior are never enabled together; each renderer is written only when its
		// state differs, and destroyed renderers are skipped.
		bool interiorIsVisible = Hoverable.hoverUnchecked || Selectable.selected;
		for (int i = 0; i < interiorSpriteRenderers.Count; i++) {
			var sr = interiorSpriteRenderers[i];
			if (sr != null && sr.enabled != interiorIsVisible) {
				sr.enabled = interiorIsVisible;
			}
		}
		for (int i = 0; i < exteriorSpriteRenderers.Count; i++) {
			var sr = exteriorSpriteRenderers[i];
			if (sr != null && sr.enabled != !interiorIsVisible) {
				sr.enabled = !interiorIsVisible;
			}
		}
	}

	bool lastShouldShowWhiteOutline;
	void UpdateOutline(bool forceUpdate = false) {
		// outline color
		bool outlineIsVisible = Selectable.selected || Hoverable.hover
			|| Selectable.aboutToBeSelected || Hoverable.hoverUnchecked;
		// An unchecked hover without a real hover forces a white outline, whatever the selection
		// or owner.
		bool shouldShowWhiteOutline = outlineIsVisible && (Hoverable.hoverUnchecked && !Hoverable.hover);
		// Recolors on a visibility flip, on entering or leaving the white case, or when forced;
		// Awake uses the forced path.
		if (outlineDrawer.enabled != outlineIsVisible || lastShouldShowWhiteOutline != shouldShowWhiteOutline || forceUpdate) {
			outlineDrawer.enabled = outlineIsVisible; // speed enhancement

			if (outlineIsVisible) {
				Color outlineColor = Color.white;
				// Outside the white case, the priority is selected, then hover, then unchecked
				// hover; about to be selected on its own falls through to white.
				if (!shouldShowWhiteOutline && gvs != null) {
					if (Ownership.GetOwner() == Ownership.Owner.Enemy) {
						if (Selectable.selected) {
							outlineColor = gvs.notMineSelectedOutlineColor;
						} else if (Hoverable.hover) {
							outlineColor = gvs.notMineHoverOutlineColor;
						} else if (Hoverable.hoverUnchecked) {
							outlineColor = gvs.notMineHoverUncheckedOutlineColor;
						}
					} else {
						if (Selectable.selected) {
							outlineColor = gvs.selectedOutlineColor;
						} else if (Hoverable.hover) {
							outlineColor = gvs.hoverOutlineColor;
						} else if (Hoverable.hoverUnchecked) {
							outlineColor = gvs.hoverUncheckedOutlineColor;
						}
					}
				}
				outlineDrawer.SetColor(outlineColor);
			}
		}
		// Stored on every call, so the next frame compares against this frame's white-outline
		// state.
		lastShouldShowWhiteOutline = shouldShowWhiteOutline;
	}
}
}
