/*
 * Stores player options in PlayerPrefs behind static properties, each returning a built-in default
 * until it is first set, and pushes them to the game. Setters only write the prefs. Apply must be
 * called to copy the volumes into the audio mixer, the UI colour into GlobalVisualSettings and the
 * other values to every CameraController through ReadGlobalSettings.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace SOLRETOR
{
	public class Settings
	{
		/// <summary>
		/// Defaults apply only while no pref has been saved under the matching key.
		/// </summary>
		private static float defaultMusicVolume = -5;
		private static float defaultSfxVolume = 0;
		private static float defaultUiVolume = 0;
		private static float defaultPanKeySensitivity = 2.0f;
		private static float defaultCameraSmoothing = 0.15f;
		private static Color defaultUiColor = new Color(1.0f, 0.7764706f, 0.61960787f);

		private static int defaultMouseBehaviour = 0;
		private static int defaultPostProcessing = 0;

		const string mainAudioMixerResourceName = "MainAudioMixer";


		private const string MUSIC_VOLUME_PPKEY = "settings.musicVolume";
		private const string SFX_VOLUME_PPKEY = "settings.sfxVolume";
		private const string UI_VOLUME_PPKEY = "settings.uiVolume";
		private const string PAN_KEY_SENSITIVITY_PPKEY = "settings.panKeySensitivity";
		private const string CAMERA_SMOOTHING_PPKEY = "settings.cameraSmoothing";
		private const string UI_COLOR_R_PPKEY = "settings.uiColorR";
		private const string UI_COLOR_G_PPKEY = "settings.uiColorG";
		private const string UI_COLOR_B_PPKEY = "settings.uiColorB";
		private const string UI_MOUSE_BEHAVIOUR_PPKEY = "settings.mouseBehaviour";
		private const string UI_POST_PROCESSING_PPKEY = "settings.postProcessing";

		private static AudioMixer mainAudioMixer;
		public static float MusicVolume
		{
			get { return PlayerPrefs.GetFloat(MUSIC_VOLUME_PPKEY, defaultMusicVolume); }
			set { PlayerPrefs.SetFloat(MUSIC_VOLUME_PPKEY, value);}
		}

		public static float SfxVolume
		{
			get { return PlayerPrefs.GetFloat(SFX_VOLUME_PPKEY, defaultSfxVolume); }
			set { PlayerPrefs.SetFloat(SFX_VOLUME_PPKEY, value);}
		}

		public static float UiVolume
		{
			get { return PlayerPrefs.GetFloat(UI_VOLUME_PPKEY, defaultUiVolume); }
			set { PlayerPrefs.SetFloat(UI_VOLUME_PPKEY, value);}
		}

		/// <summary>
		/// Kept as three separate float keys; alpha is not stored, and the three-argument Color
		/// constructor returns alpha 1.
		/// </summary>
		public static Color UiColor
		{
			get { 
				return new Color(
					PlayerPrefs.GetFloat(UI_COLOR_R_PPKEY, defaultUiColor.r),
					PlayerPrefs.GetFloat(UI_COLOR_G_PPKEY, defaultUiColor.g),
					PlayerPrefs.GetFloat(UI_COLOR_B_PPKEY, defaultUiColor.b)
								);
			}
			set {
				PlayerPrefs.SetFloat(UI_COLOR_R_PPKEY, value.r);
				PlayerPrefs.SetFloat(UI_COLOR_G_PPKEY, value.g);
				PlayerPrefs.SetFloat(UI_COLOR_B_PPKEY, value.b);
			}
		}

		public static float PanKeySensitivity
		{
			get { return PlayerPrefs.GetFloat(PAN_KEY_SENSITIVITY_PPKEY, defaultPanKeySensitivity); }
			set { PlayerPrefs.SetFloat(PAN_KEY_SENSITIVITY_PPKEY, value); }
		}

		public static float CameraSmoothing
		{
			get { return PlayerPrefs.GetFloat(CAMERA_SMOOTHING_PPKEY, defaultCameraSmoothing); }
			set { PlayerPrefs.SetFloat(CAMERA_SMOOTHING_PPKEY, value); }
		}

		/// <summary>
		/// Stored as plain integers; what each value means is up to the code that reads it.
		/// </summary>
		public static int MouseBehaviour
		{
			get { return PlayerPrefs.GetInt(UI_MOUSE_BEHAVIOUR_PPKEY, defaultMouseBehaviour); }
			set { PlayerPrefs.SetInt(UI_MOUSE_BEHAVIOUR_PPKEY, value); }
		}

		public static int PostProcessing
		{
			get { return PlayerPrefs.GetInt(UI_POST_PROCESSING_PPKEY, defaultPostProcessing); }
			set { PlayerPrefs.SetInt(UI_POST_PROCESSING_PPKEY, value); }
		}

		public static void Apply()
		{
			// Loaded lazily and cached; if the resource is missing, the load is retried on every
			// Apply and the volume step is skipped.
			if( mainAudioMixer == null ) {
				mainAudioMixer = Resources.Load<AudioMixer>(mainAudioMixerResourceName);
			}
			if( mainAudioMixer != null ) {
				// Each value is written to the mixer parameter with the quoted name, so these
				// strings must match the mixer's exposed parameters.
				mainAudioMixer.SetFloat("musicVolume", Settings.MusicVolume);
				mainAudioMixer.SetFloat("sfxVolume", Settings.SfxVolume);
				// Ambience has no setting of its own and follows the SFX volume.
				mainAudioMixer.SetFloat("ambienceVolume", Settings.SfxVolume);
				mainAudioMixer.SetFloat("uiVolume", Settings.UiVolume);
			}

			var gvs = GlobalVisualSettings.Instance;
			if( gvs != null ) {
				gvs.uiColor = Settings.UiColor;
			}

			// Finds the active CameraController instances at call time; ones created later are not
			// updated by this call.
			var cams = Object.FindObjectsOfType<CameraController>();
			foreach( var cam in cams ) {
				cam.ReadGlobalSettings();
			} // foreach cams
		}

	}
} // namespace SOLRETOR
