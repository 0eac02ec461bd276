/*
 * Shows selection and hover feedback on a crew member: each frame, Update reads the owner and runs
 * either the own-crew or the enemy-crew visual update. Both draw an outline in a color taken from
 * GlobalVisualSettings. The enemy path also tints every child sprite dark while the crew member is
 * neither selected nor hovered. The last applied outline and darken states are kept, so the drawer
 * and sprites are only touched when a state flips.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SOLRETOR {
[RequireComponent(typeof(Ownership))]
[RequireComponent(typeof(Selectable))]
[RequireComponent(typeof(Hoverable))]
public class ShowCrewHoverAndSelect : MonoBehaviourExtended {
	public OutlineDrawer outlineDrawer;

	GlobalVisualSettings gvs;
	IList<SpriteRenderer> spriteRenderers;
	bool lastDarken;
	/// <summary>
	/// Shared by both update paths and starts false, which matches the drawer being disabled in
	/// Start.
	/// </summary>
	bool lastOutlineEnabled; // simple optimization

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
		// Collected once, so sprite renderers added to children later are not tinted.
		spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
	}

	void Update() {
		switch (Ownership.GetOwner()) {
		// Unowned crew gets the same visuals as the player's own crew.
		case Ownership.Owner.None:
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
		// The color is picked only when visibility flips, so a change from hover to selected while
		// the outline stays visible keeps the earlier color.
		if (lastOutlineEnabled != outlineIsVisible) {
			outlineDrawer.enabled = outlineIsVisible;
			Color outlineColor = Color.white;
			// Without visual settings the outline stays white; otherwise selected takes priority
			// over hover, which takes priority over about-to-be-selected.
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
