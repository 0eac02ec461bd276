/*
 * Crossfades between menu and game music on an AudioSource on the same GameObject. Update notices
 * when inGame changes and starts the FadeTo coroutine. While a fade is running, isFading stops a
 * second one from starting.
 */
using UnityEngine;
using System.Collections;

public class MusicPlayer : MonoBehaviour
{
	public AudioClip menuMusic;
	public AudioClip gameMusic;

	/// <summary>
	/// Starts unequal to the inGame that Update sets, so the first Update starts a fade.
	/// </summary>
	bool lastInGame = false;
	bool inGame = false;

	bool isFading = false;

	public float transitionSpeed = 2.0f;

	void Update()
	{
		inGame = true;

		if(lastInGame != inGame)
		{
			// If a fade is already running, no new fade is started, but lastInGame is still
			// updated. The change is then not retried later.
			if(!isFading)
			{
				if(inGame)
				StartCoroutine(FadeTo(gameMusic, transitionSpeed));
				else
					StartCoroutine(FadeTo(menuMusic, transitionSpeed));
			}
			lastInGame = inGame;
		}
	}

	/// <summary>
	/// Half of duration fades the volume to zero, then the clip is swapped and started, and the
	/// other half fades back to full. With transitionSpeed 2 that is 1 second out and 1 second in.
	/// </summary>
	IEnumerator FadeTo(AudioClip clip, float duration)
	{
		isFading = true;
		float dur2 = duration * 0.5f;

		float startTime = Time.time;
		while(Time.time < startTime + dur2)
		{
			GetComponent<AudioSource>().volume = 1.0f - (Time.time - startTime) / dur2;

			// Yielding a non-null value here only waits one frame before the volume is recomputed.
			yield return 1;
		}

		GetComponent<AudioSource>().clip = clip;
		GetComponent<AudioSource>().Play();

		startTime = Time.time;
		while(Time.time < startTime + dur2)
		{
			GetComponent<AudioSource>().volume = (Time.time - startTime) / dur2;

			yield return 1;
		}
		// Sets full volume exactly, since the last loop frame stops just short of 1.
		GetComponent<AudioSource>().volume = 1.0f;

		isFading = false;
	}
}
