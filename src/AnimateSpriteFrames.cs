/*
 * Cycles the SpriteRenderer through frames, showing each one for duration / frames.Length seconds
 * and looping forever.
 */
using UnityEngine;

namespace SOLRETOR
{
	[RequireComponent(typeof(SpriteRenderer))]
	public class AnimateSpriteFrames : MonoBehaviourExtended
	{
		public Sprite[] frames;
		public bool randomizeStart;
		public float duration = 1f;
		public bool realTime;

		private float timer;

		private SpriteRenderer SpriteRenderer {
			get {
				return GetCachedComponent<SpriteRenderer>();
			}
		}

		// Use this for initialization
		void Start ()
		{
			timer = randomizeStart ? Random.Range (0f, duration) : 0f;
		}

		// Update is called once per frame
		void Update ()
		{
			if (frames.Length > 0 && duration > 0f) {
				float df = duration / frames.Length;
				// For example, 4 frames over 1 second give df 0.25, so timer 1.3 gives frame 5,
				// which is shown as frames[1].
				int frame = (int)(timer / df);
				SpriteRenderer.sprite = frames [frame % frames.Length];
				timer += realTime ? Time.unscaledDeltaTime : Time.deltaTime;
			}
		}

	}
}
