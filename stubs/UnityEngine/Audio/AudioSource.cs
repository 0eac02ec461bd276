// Stand-in for the engine's audio source and clip: nothing is heard; what was played, and the playhead, are kept.
using System.Collections.Generic;

namespace UnityEngine {
	public class AudioClip : Object {
		public int samples { get; private set; }
		public int frequency { get; private set; }
		public float length { get { return frequency == 0 ? 0f : (float)samples / frequency; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
			return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
		}
	}

	public class AudioSource : Behaviour {
		// The stand-in's own record of each Play (volumeScale 1) and PlayOneShot.
		public struct Played {
			public AudioClip clip;
			public float volumeScale;
			public bool oneShot;
		}
		public readonly List<Played> played = new List<Played>();

		AudioClip clip_;
		float pitch_ = 1f, position, since;
		bool playing, paused;

		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool isPlaying { get { Advance(); return playing && !paused; } }
		public AudioClip clip { get { return clip_; } set { clip_ = value; position = 0f; since = Time.unscaledTime; } }
		public float pitch { get { return pitch_; } set { Advance(); pitch_ = value; } }

		// Runs on unscaled time times pitch; a clip of unknown length (0) never ends by itself.
		public float time {
			get { Advance(); return position; }
			set { position = value; since = Time.unscaledTime; }
		}

		public void Play() {
			Advance();
			playing = true;
			paused = false;
			since = Time.unscaledTime;
			played.Add(new Played { clip = clip_, volumeScale = 1f });
		}
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { played.Add(new Played { clip = clip, volumeScale = volumeScale, oneShot = true }); }
		public void Stop() { playing = paused = false; position = 0f; }
		public void Pause() { Advance(); paused = true; }

		void Advance() {
			float now = Time.unscaledTime;
			if (playing && !paused) position += (now - since) * pitch_;
			since = now;
			float len = clip_ == null ? 0f : clip_.length;
			if (len <= 0f || position < len) return;
			if (loop) position %= len;
			else { playing = false; position = 0f; }
		}
	}
}
