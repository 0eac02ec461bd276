/*
 * Only holds inspector references to the settings sliders, dropdowns and revert buttons; it has no
 * behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLRETOR.UI
{
	public class SettingsPanelUI : MonoBehaviour
	{
		public Slider musicVolume;
		public Slider effectVolume;
		public Slider uiVolume;
		public Slider uiColorR;
		public Slider uiColorG;
		public Slider uiColorB;
		public Slider panKeySensitivity;
		public Slider cameraSmoothing;
		public Dropdown mouseBehaviour;
		public Dropdown postProcessing;
		public Button revertUILayoutButton;
		public Button revertHelpButton;
	}
}
