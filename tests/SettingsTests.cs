// Job 2, settings: the settings panel's machine runs SettingsPanel on a SettingsPanelUI; ApplySettings pushes Settings out.
using SOLRETOR.PlaymakerAction;
using SOLRETOR.UI;
using StandIns;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

namespace SOLRETOR.Tests {
	public class SettingsTests : GameTest {
		/// <summary>
		/// Set by OpenPanel; tests that never open the panel leave it null.
		/// </summary>
		SettingsPanelUI ui;
		/// <summary>
		/// Scene replaces visuals and cam each time it runs, so after NewRun the asserts read the
		/// freshly built objects, not the first run's.
		/// </summary>
		GlobalVisualSettings visuals;
		CameraController cam;

		public SettingsTests() { Scene(); }

		// The scene's visual settings and sector camera.
		void Scene() {
			var go = new GameObject("Global visual settings") { tag = "Global visual settings" };
			visuals = go.AddComponent<GlobalVisualSettings>();
			var camGo = new GameObject("Sector camera");
			cam = camGo.AddComponent<CameraController>();
			// The camera is attached to the same object as its controller and assigned as its
			// target.
			cam.targetCamera = camGo.AddComponent<Camera>();
		}

		/// <summary>
		/// Reads an exposed parameter of the MainAudioMixer resource. The assert fails, naming the
		/// parameter, when GetFloat reports that no such parameter exists.
		/// </summary>
		static float Db(string name) {
			float v;
			Assert.True(Resources.Load<AudioMixer>("MainAudioMixer").GetFloat(name, out v), name);
			return v;
		}

		/// <summary>
		/// The max argument lets panKeySensitivity take 6 and show a default of 2, both above a
		/// plain slider's top of 1.
		/// </summary>
		static Slider Slider(float max = 1) {
			var s = new GameObject("Slider").AddComponent<Slider>();
			s.maxValue = max;
			return s;
		}

		/// <summary>
		/// Two options, so the tests can select index 1.
		/// </summary>
		static Dropdown Dropdown() {
			var d = new GameObject("Dropdown").AddComponent<Dropdown>();
			d.options.Add(new Dropdown.OptionData("A"));
			d.options.Add(new Dropdown.OptionData("B"));
			return d;
		}

		// The settings panel as the scene holds it, its machine in "Open" until "close".
		PlayMakerFSM OpenPanel() {
			var go = new GameObject("Settings panel");
			ui = go.AddComponent<SettingsPanelUI>();
			ui.musicVolume = Slider(); ui.effectVolume = Slider(); ui.uiVolume = Slider();
			ui.uiColorR = Slider(); ui.uiColorG = Slider(); ui.uiColorB = Slider();
			ui.panKeySensitivity = Slider(10); ui.cameraSmoothing = Slider();
			ui.mouseBehaviour = Dropdown(); ui.postProcessing = Dropdown();
			ui.revertUILayoutButton = new GameObject("Revert layout").AddComponent<Button>();
			ui.revertHelpButton = new GameObject("Revert help").AddComponent<Button>();
			var fsm = FsmBuilder.Add(go, "Settings")
				.State("Open", new SettingsPanel { audioMixer = Resources.Load<AudioMixer>("MainAudioMixer") })
				.State("Closed").Transition("Open", "close", "Closed");
			// One step lets the machine enter Open, where SettingsPanel fills the widgets before
			// the test reads them.
			Host.Step();
			return fsm;
		}

		[Fact]
		public void SliderMovesChangeSettingsAppliedNowAndReadInANewRun() {
			OpenPanel();
			ui.musicVolume.value = 0.5f;
			ui.uiColorR.value = 0.25f;
			ui.panKeySensitivity.value = 6;
			ui.mouseBehaviour.value = 1;
			// The slider maps to decibels as 80 × value − 80. Here 0.5 gives −40; the default −5
			// shows as 75/80, and 0 gives −80.
			Assert.Equal(-40f, Db("musicVolume"));
			Assert.Equal(0.25f, visuals.uiColor.r);
			Assert.Equal(6f, cam.panKeySensitivity);

			// The scene is rebuilt and ApplySettings runs in a new startup machine. The values can
			// only come from what the panel stored, since the objects it wrote to are no longer
			// the ones checked.
			NewRun();
			Scene();
			FsmBuilder.Add(new GameObject("Startup"), "Startup").State("Start", new ApplySettings());
			Host.Step();
			Assert.Equal(-40f, Settings.MusicVolume);
			Assert.Equal(1, Settings.MouseBehaviour);
			Assert.Equal(-40f, Db("musicVolume"));
			Assert.Equal(0.25f, visuals.uiColor.r);
			Assert.Equal(6f, cam.panKeySensitivity);
		}

		[Fact]
		public void PanelShowsDefaultsWithoutWritingThem() {
			OpenPanel();
			Assert.Equal(75f / 80f, ui.musicVolume.value);
			Assert.Equal(1f, ui.effectVolume.value);
			Assert.Equal(2f, ui.panKeySensitivity.value);
			Assert.Equal(0.15f, ui.cameraSmoothing.value);
			// Opening the panel shows the defaults, but no PlayerPrefs key may appear until a
			// widget is moved.
			Assert.False(PlayerPrefs.HasKey("settings.musicVolume"));
		}

		[Fact]
		public void ApplySetsEveryMixerValueInDbAndOnlyActiveCameras() {
			Settings.MusicVolume = -10; Settings.SfxVolume = -20; Settings.UiVolume = -30;
			Settings.CameraSmoothing = 0.5f;
			Settings.UiColor = new Color(0.1f, 0.2f, 0.3f, 0.4f);
			var off = new GameObject("Starmap camera").AddComponent<CameraController>();
			off.gameObject.SetActive(false);
			Settings.Apply();
			Assert.Equal(-10f, Db("musicVolume"));
			Assert.Equal(-20f, Db("sfxVolume"));
			// SfxVolume also drives the ambienceVolume parameter.
			Assert.Equal(-20f, Db("ambienceVolume"));
			Assert.Equal(-30f, Db("uiVolume"));
			// The colour's alpha of 0.4 comes out as 1.
			Assert.Equal(new Color(0.1f, 0.2f, 0.3f, 1f), visuals.uiColor);
			Assert.Equal(0.5f, cam.cameraSmoothing);
			// The inactive camera keeps its default smoothing of 0.15.
			Assert.Equal(0.15f, off.cameraSmoothing);
		}

		[Fact]
		public void ClosedPanelNoLongerWritesSettings() {
			var fsm = OpenPanel();
			// Once closed, widget moves change nothing: music stays at its default −5 and
			// post-processing at 0.
			fsm.SendEvent("close");
			ui.musicVolume.value = 0;
			ui.postProcessing.value = 1;
			Assert.Equal(-5f, Settings.MusicVolume);
			Assert.Equal(0, Settings.PostProcessing);
			// Reopening rereads the stored music volume into the slider, and only the slider moved
			// afterwards is written.
			fsm.SetState("Open");
			Assert.Equal(75f / 80f, ui.musicVolume.value);
			ui.effectVolume.value = 0;
			Assert.Equal(-80f, Settings.SfxVolume);
			Assert.Equal(-5f, Settings.MusicVolume);
		}

		[Fact]
		public void RevertButtonsDeleteLayoutAndHelpFiles() {
			var fsm = OpenPanel();
			// With no saved layout, the revert button starts disabled.
			Assert.False(ui.revertUILayoutButton.interactable);
			fsm.SendEvent("close");
			var panel = new GameObject("Log panel", typeof(RectTransform)).GetComponent<RectTransform>();
			panel.anchoredPosition = new Vector2(10, 10);
			var handle = panel.gameObject.AddComponent<DragHandle>();
			handle.draggable = panel;
			handle.uniqueSaveTag = "log";
			// The layout key carries the DragHandle's uniqueSaveTag and the current screen size.
			// The help key carries a tag of its own.
			ES2.Save(new Vector2(300, 200), "ui layout.txt?tag=log_" + Screen.width + "x" + Screen.height);
			ES2.Save(true, "help.txt?tag=starmap");
			// This step lets the DragHandle load the saved (300, 200). Reopening the panel then
			// finds a saved layout and enables the revert button.
			Host.Step();
			fsm.SetState("Open");
			Assert.Equal(new Vector2(300, 200), panel.anchoredPosition);
			Assert.True(ui.revertUILayoutButton.interactable);

			// Reverting deletes both files, returns the panel to its (10, 10) starting position
			// and disables both buttons.
			ui.revertUILayoutButton.onClick.Invoke();
			ui.revertHelpButton.onClick.Invoke();
			Assert.False(ES2.Exists("ui layout.txt"));
			Assert.False(ES2.Exists("help.txt"));
			Assert.Equal(new Vector2(10, 10), panel.anchoredPosition);
			Assert.False(ui.revertUILayoutButton.interactable);
			Assert.False(ui.revertHelpButton.interactable);
		}
	}
}
