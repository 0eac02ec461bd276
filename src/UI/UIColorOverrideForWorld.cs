/*
 * Tints this object's renderer material with the global UI color, checking every frame while
 * keeping the material's own alpha.
 */
using UnityEngine;

namespace SOLRETOR.UI
{
	public class UIColorOverrideForWorld : MonoBehaviourExtended
	{
	private Renderer Renderer { get { return GetCachedComponent<Renderer>(); } }

	private Color lastUiColor;

	protected void Start()
	{
		UpdateColor();
	}

	protected void Update()
	{
		UpdateColor();
	}

	private void UpdateColor()
	{
		GlobalVisualSettings visualSettings = GlobalVisualSettings.Instance;
		Renderer renderer = Renderer;
		if (visualSettings != null && renderer != null)
		{
			Color uiColor = visualSettings.uiColor;
			// The material is written only when the UI color changes, not every frame.
			if (lastUiColor != uiColor)
			{
				Color visibleUiColor = uiColor;
				// Keeps the current alpha so only the hue follows the UI color.
				visibleUiColor.a = renderer.material.color.a;
				renderer.material.color = visibleUiColor;
				
				lastUiColor = uiColor;
			}
		}
	}
	}
}
