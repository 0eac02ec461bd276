/*
 * Each frame, applies the global UI colour to this object's graphic when that colour has changed,
 * keeping the graphic's current alpha.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLRETOR.UI
{
	[ExecuteInEditMode]
	public class UIColorOverride : MonoBehaviourExtended
	{
		private MaskableGraphic Graphic { get { return this.GetCachedComponent<MaskableGraphic>(true); } }

		private Color lastUiColor;

		void Start()
		{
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

			if(globalVisualSettings != null && graphic != null)
			{
				Color uiColor = globalVisualSettings.uiColor;
				if(this.lastUiColor != uiColor)
				{
					var c = uiColor;
					// Only RGB is taken from the setting, so a half-transparent image stays
					// half-transparent.
					c.a = graphic.color.a;
					graphic.color = c;
					this.lastUiColor = uiColor;
				}
			}
		}

	}
}
