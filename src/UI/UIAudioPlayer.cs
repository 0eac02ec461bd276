/*
 * Keeps default UI sound clips and plays clips through the attached AudioSource. Instance looks up
 * the player by its tag on first use and caches it for later calls.
 */
using UnityEngine;

namespace SOLRETOR.UI
{
	[RequireComponent(typeof(AudioSource))]
	public class UIAudioPlayer : MonoBehaviourExtended
	{
	private AudioSource AudioSource { get { return GetCachedComponent<AudioSource>(); } }

	private static UIAudioPlayer instance;
	public AudioClip defaultButtonHover;
	public AudioClip defaultButtonClick;
	public AudioClip defaultStarHover;
	public AudioClip defaultStarSelect;
	public AudioClip defaultPoiHover;
	public AudioClip defaultPoiSelect;
	public AudioClip defaultShipHover;
	public AudioClip defaultShipSelect;
	public AudioClip defaultModuleHover;
	public AudioClip defaultModuleSelect;
	public AudioClip defaultCrewHover;
	public AudioClip defaultCrewSelect;

	public void PlayOneShot(AudioClip audioClip)
	{
		// A null clip is ignored, so callers can pass unset fields.
		if (audioClip == null) return;

		// Assigning the clip and calling Play stops any clip still playing, so only one UI sound
		// plays at a time.
		AudioSource.clip = audioClip;
		AudioSource.Play();
	}

	public static UIAudioPlayer Instance
	{
		get
		{
			// Unity's null check also treats a destroyed player as null, so the tag lookup runs
			// again after that. If no object has the tag, the result is null and callers must
			// check it.
			if (instance == null)
			{
				GameObject audioPlayer = GameObject.FindGameObjectWithTag("UI audio player");
				if (audioPlayer != null)
					instance = audioPlayer.GetComponent<UIAudioPlayer>();
			}

			return instance;
		}
	}
	}
}
