/*
 * Tints this object's graphic with the global UI colour each frame. It keeps the alpha the graphic
 * had at Start and halves that alpha while the Selectable found in its parents is not
 * interactable.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLRETOR.UI
{
	[ExecuteInEditMode]
	public class SelectableAwareUIColorOverride : MonoBehaviourExtended
	{
		// This assumes that Selectable is on the same or parent game objects

		private MaskableGraphic Graphic { get { return this.GetCachedComponent<MaskableGraphic>(true); } }
		private UnityEngine.UI.Selectable Selectable { get { return this.GetCachedComponentInParent<UnityEngine.UI.Selectable>(true); } }

		private Color lastUiColor;
		private bool lastNotDimmed;
		private float storedAlpha;

		void Start()
		{
			// Captured once; every later write uses this alpha, not the graphic's current one.
			this.storedAlpha = this.Graphic.color.a;
			this.UpdateColor();
		}

		void Update()
		{
			this.UpdateColor();
		}

		private void UpdateColor()
		{
			var globalVisualSettings = GlobalVisualSettings.Instance;
			var graphic = this.Graphic;
			var selectable = this.Selectable;

			if(globalVisualSettings != null && selectable != null && graphic != null)
			{
				Color uiColor = globalVisualSettings.uiColor;
				bool notDimmed = selectable.interactable;
				// Writes only when the colour or the interactable state has changed; a stored
				// alpha of 0.8 becomes 0.4 while dimmed.
				if(this.lastUiColor != uiColor || this.lastNotDimmed != notDimmed)
				{
					graphic.color = notDimmed ? new Color(uiColor.r, uiColor.g, uiColor.b, storedAlpha) : new Color(uiColor.r, uiColor.g, uiColor.b, storedAlpha * 0.5f);
					this.lastNotDimmed = notDimmed;
					this.lastUiColor = uiColor;
				}
			}
		}

	}
}
