/*
 * Binds the settings panel's controls to the static Settings values while its state is active. On
 * entry each control is loaded from Settings and then listeners are attached; any slider or
 * dropdown change copies every control back into Settings and calls Settings.Apply. Volumes are
 * shown as 0–1 slider positions but stored in decibels, converted by the two static helpers. Two
 * buttons delete saved ES2 data for the UI layout and for help, and each disables itself
 * afterwards. OnExit detaches the listeners OnEnter added, using the ui reference cached there.
 */
using HutongGames.PlayMaker;
using SOLRETOR.UI;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction {
	[ActionCategory("SOLRETOR")]
	[Tooltip("Makes all settings panel UI elements do its thing")]
	public class SettingsPanel : FsmStateAction {
		[RequiredField]
		[CheckForComponent(typeof(SettingsPanelUI))]
		public FsmOwnerDefault gameObject;
		
		[RequiredField]
		[ObjectType(typeof(AudioMixer))]
		public FsmObject audioMixer;
		
		
		/// <summary>
		/// Set in OnEnter and reused by OnExit and every handler, so none of those may run before
		/// OnEnter.
		/// </summary>
		private SettingsPanelUI ui;
		
		
		public override void OnEnter () {
			ui = base.Fsm.GetOwnerDefaultTarget(gameObject).GetComponent<SettingsPanelUI>();
			
			// Controls are filled before any listener is attached, so loading them cannot fire
			// SettingsChanged and write half-loaded values back into Settings.
			ui.musicVolume.value = dBToNormalizedVolume(Settings.MusicVolume);
			ui.effectVolume.value = dBToNormalizedVolume(Settings.SfxVolume);
			ui.uiVolume.value = dBToNormalizedVolume(Settings.UiVolume);
			var uiColor = Settings.UiColor;
			ui.uiColorR.value = uiColor.r;
			ui.uiColorG.value = uiColor.g;
			ui.uiColorB.value = uiColor.b;
			ui.panKeySensitivity.value = Settings.PanKeySensitivity;
			ui.cameraSmoothing.value = Settings.CameraSmoothing;
			ui.mouseBehaviour.value = Settings.MouseBehaviour;
			ui.postProcessing.value = Settings.PostProcessing;
			
			ui.musicVolume.onValueChanged.AddListener(SliderChanged);
			ui.effectVolume.onValueChanged.AddListener(SliderChanged);
			ui.uiVolume.onValueChanged.AddListener(SliderChanged);
			ui.panKeySensitivity.onValueChanged.AddListener(SliderChanged);
			ui.cameraSmoothing.onValueChanged.AddListener(SliderChanged);
			ui.uiColorR.onValueChanged.AddListener(SliderChanged);
			ui.uiColorG.onValueChanged.AddListener(SliderChanged);
			ui.uiColorB.onValueChanged.AddListener(SliderChanged);
			ui.mouseBehaviour.onValueChanged.AddListener(DropdownChanged);
			ui.postProcessing.onValueChanged.AddListener(DropdownChanged);
			
			ui.revertUILayoutButton.onClick.AddListener(RevertUILayout);
			ui.revertHelpButton.onClick.AddListener(RevertHelp);
			
			// The layout reset is only offered when a saved layout exists; RevertUILayout turns it
			// off again.
			ui.revertUILayoutButton.interactable = ES2.Exists(DragHandle.SAVE_PATH);
		}
		
		
		public override void OnExit() {
			ui.musicVolume.onValueChanged.RemoveListener(SliderChanged);
			ui.effectVolume.onValueChanged.RemoveListener(SliderChanged);
			ui.uiVolume.onValueChanged.RemoveListener(SliderChanged);
			ui.panKeySensitivity.onValueChanged.RemoveListener(SliderChanged);
			ui.cameraSmoothing.onValueChanged.RemoveListener(SliderChanged);
			ui.uiColorR.onValueChanged.RemoveListener(SliderChanged);
			ui.uiColorG.onValueChanged.RemoveListener(SliderChanged);
			ui.uiColorB.onValueChanged.RemoveListener(SliderChanged);
			ui.mouseBehaviour.onValueChanged.RemoveListener(DropdownChanged);
			ui.postProcessing.onValueChanged.RemoveListener(DropdownChanged);
			
			ui.revertUILayoutButton.onClick.RemoveListener(RevertUILayout);
			ui.revertHelpButton.onClick.RemoveListener(RevertHelp);
		}
		
		
		/// <summary>
		/// The new value is ignored because SettingsChanged rereads every control.
		/// </summary>
		private void SliderChanged(float unused) { SettingsChanged(); }
		private void DropdownChanged(int unused) { SettingsChanged(); }
		
		private void RevertUILayout() {
			if (ES2.Exists(DragHandle.SAVE_PATH)) ES2.Delete(DragHandle.SAVE_PATH);
			// Deleting the save alone would leave the handles where they are, so each DragHandle
			// in the scene is moved back as well.
			var handles = GameObject.FindObjectsOfType<DragHandle>();
			foreach(DragHandle handle in handles) {
				handle.RevertPosition();
			}
			ui.revertUILayoutButton.interactable = false;
		}
		
		private void RevertHelp() {
			var path = "help.txt";
			if (ES2.Exists(path)) ES2.Delete(path);
			ui.revertHelpButton.interactable = false;
		}
		
		
		private void SettingsChanged() {
			
			// set up the values
			Settings.MusicVolume = NormalizedVolumeTodB(ui.musicVolume.value);
			Settings.SfxVolume = NormalizedVolumeTodB(ui.effectVolume.value);
			Settings.UiVolume = NormalizedVolumeTodB(ui.uiVolume.value);
			Settings.PanKeySensitivity = ui.panKeySensitivity.value;
			Settings.CameraSmoothing = ui.cameraSmoothing.value;
			Settings.UiColor = new Color(ui.uiColorR.value, ui.uiColorG.value, ui.uiColorB.value);
			Settings.MouseBehaviour = ui.mouseBehaviour.value;
			Settings.PostProcessing = ui.postProcessing.value;
			
			// apply them to various game systems
			Settings.Apply();
		}
		
		
		// utility method for converting from normalized volume to decibels
		static float NormalizedVolumeTodB(float normalizedVolume) {
			// Maps a 0..1 slider linearly onto -80..0 dB, e.g. 0.75 gives 0.75*80-80 = -20 dB;
			// out-of-range input is clamped.
			return Mathf.Clamp(normalizedVolume * 80f - 80f, -80f, 0f);
		}
		
		/// <summary>
		/// Inverse of NormalizedVolumeTodB: -20 dB gives (-20+80)/80 = 0.75, and values above 0 dB
		/// or below -80 dB clamp to 1 or 0.
		/// </summary>
		static float dBToNormalizedVolume(float dB) {
			return Mathf.Clamp((dB + 80f) / 80f, 0f, 1f);
		}
		
		
	}
}
