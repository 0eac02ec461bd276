/*
 * Gives a generic owned object the same selection feedback as crew: an outline whose color depends
 * on the owner and the object's state, plus darkening of all child sprites for enemy-owned objects
 * while they are neither selected nor hovered. Update dispatches on the owner each frame. The
 * cached last states mean the drawer and sprites are only rewritten when a state flips.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SOLRETOR {
[RequireComponent(typeof(Ownership))]
[RequireComponent(typeof(Selectable))]
[RequireComponent(typeof(Hoverable))]
public class ShowGenericHoverAndSelect : MonoBehaviourExtended {
	public OutlineDrawer outlineDrawer;

	GlobalVisualSettings gvs;
	IList<SpriteRenderer> spriteRenderers;
	bool lastDarken;
	/// <summary>
	/// Starts false, which matches the outline drawer disabled in Start; both update paths share
	/// it.
	/// </summary>
	bool lastOutlineEnabled;

	Selectable Selectable {
		get { return GetCachedComponent<Selectable>(isStatic:true); }
	}
	Hoverable Hoverable {
		get { return GetCachedComponent<Hoverable>(isStatic:true); }
	}
	Ownership Ownership {
		get { return GetCachedComponent<Ownership>(isStatic:true); }
	}

	void Start() {
		outlineDrawer.enabled = false;
		gvs = GlobalVisualSettings.Instance;
		spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
	}

	void Update() {
		// Owner None matches no case, so an unowned object keeps whatever outline and tint it last
		// had.
		switch (Ownership.GetOwner()) {
		case Ownership.Owner.Me:
			UpdateVisualsForMyCrew();
			break;
		case Ownership.Owner.Enemy:
			UpdateVisualsForEnemyCrew();
			break;
		}
	}

	void UpdateVisualsForMyCrew() {
		bool outlineIsVisible = Selectable.selected
			|| Hoverable.dragAndUIAwareHover
			|| Selectable.aboutToBeSelected;
		// The color is recomputed only when visibility flips; switching between hover and selected
		// while the outline is visible keeps the old color.
		if (lastOutlineEnabled != outlineIsVisible) {
			outlineDrawer.enabled = outlineIsVisible;
			Color outlineColor = Color.white;
			// The priority is selected, then hover, then about to be selected; without settings
			// the color is white.
			if (gvs != null) {
				if (Selectable.selected) {
					outlineColor = gvs.selectedOutlineColor;
				} else if (Hoverable.dragAndUIAwareHover) {
					outlineColor = gvs.hoverOutlineColor;
				} else if (Selectable.aboutToBeSelected) {
					outlineColor = gvs.aboutToBeSelectedOutlineColor;
				}
			}
			outlineDrawer.SetColor(outlineColor);
			lastOutlineEnabled = outlineIsVisible;
		}
	}

	void UpdateVisualsForEnemyCrew() {
		// outline
		bool outlineIsVisible = Selectable.selected || Hoverable.dragAndUIAwareHover;
		if (lastOutlineEnabled != outlineIsVisible) {
			outlineDrawer.enabled = outlineIsVisible;
			Color outlineColor = Color.white;
			if (gvs != null) {
				if (Selectable.selected) {
					outlineColor = gvs.notMineSelectedOutlineColor;
				} else if (Hoverable.dragAndUIAwareHover) {
					outlineColor = gvs.notMineHoverOutlineColor;
				}
			}
			outlineDrawer.SetColor(outlineColor);
			lastOutlineEnabled = outlineIsVisible;
		}

		// darken
		bool darken = !(Selectable.selected || Hoverable.dragAndUIAwareHover);
		// Sprite colors are reset to white when the object becomes selected or hovered, and set to
		// the darken color otherwise.
		if (lastDarken != darken) {
			Color c = Color.white;
			if (darken && gvs != null) {
				c = gvs.notMineDarkenColor;
			}
			foreach (var sr in spriteRenderers) {
				sr.color = c;
			}
			lastDarken = darken;
		}
	}
}
}
