/*
 * Keeps an AudioSource in step with Time.timeScale every frame. Pitch follows timeScale when
 * changePitch is set. Mute is on exactly when timeScale is zero if either flag is set.
 */
using UnityEngine;

namespace SOLRETOR
{
	[RequireComponent(typeof(AudioSource))]
	public class TimeAwareAudio : MonoBehaviourExtended
	{
		public bool changePitch = false;
		public bool muteIfPaused = true;

		AudioSource AudioSource { get { return GetCachedComponent<AudioSource>(); } }

		void Start()
		{
			DoIt();
		}

		void Update()
		{
			DoIt();
		}

		void DoIt()
		{
			float timeScale = Time.timeScale;
			if (changePitch)
			{
				float targetPitch = timeScale;
				if (AudioSource.pitch != targetPitch)
				{
					AudioSource.pitch = targetPitch;
				}
			}

			if (muteIfPaused || changePitch)
			{
				bool targetMute = timeScale == 0f;
				if (AudioSource.mute != targetMute)
				{
					AudioSource.mute = targetMute;
				}
			}
		}
	}
}
