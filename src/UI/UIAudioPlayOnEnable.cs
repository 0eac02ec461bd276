/*
 * Plays audioClip through the shared UIAudioPlayer each time this object is enabled, and does
 * nothing if no player is found.
 */
using UnityEngine;

namespace SOLRETOR.UI
{
	public class UIAudioPlayOnEnable : MonoBehaviour
	{
	public AudioClip audioClip;

	private void OnEnable()
	{
		UIAudioPlayer audioPlayer = UIAudioPlayer.Instance;
		if (audioPlayer != null)
			audioPlayer.PlayOneShot(audioClip);
	}
	}
}
