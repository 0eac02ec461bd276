using UnityEngine;
using UnityEngine.UI;

namespace SOLRETOR
{
	public class AnimateSpriteAlpha : MonoBehaviourExtended
	{
		public bool randomizeStart;
		public bool realTime;
		public AnimationCurve alpha = AnimationCurve.Linear (0f, 1f, 1f, 1f);
		public float duration = 1f;

		private float timer;
		private bool isOneShot;

		public Image Image {
			get {
				return GetCachedComponent<Image> ();
			}
		}

		public SpriteRenderer SpriteRenderer {
			get {
				return GetCachedComponent<SpriteRenderer> ();
			}
		}

		private void OnEnable ()
		{
			// A random phase keeps several copies from pulsing in sync.
			timer = randomizeStart ? Random.Range (0f, duration) : 0f;
			UpdateColor ();
		}

		private void Update ()
		{
			UpdateColor ();
		}

		private void UpdateColor ()
		{
			// Zero or negative duration leaves the colour untouched and avoids dividing by zero.
			if (duration > 0f) {
				Image image = Image;
				SpriteRenderer spriteRenderer = SpriteRenderer;
				// Only alpha changes; RGB is kept. Image and SpriteRenderer are both updated when
				// present.
				if (image != null) {
					Color c = image.color;
					// The timer is never wrapped, so past 1 the curve's wrap mode decides whether
					// it loops.
					c.a = alpha.Evaluate (timer / duration);
					image.color = c;
				}
				if (spriteRenderer != null) {
					Color c = spriteRenderer.color;
					c.a = alpha.Evaluate (timer / duration);
					spriteRenderer.color = c;
				}
				timer += realTime ? Time.unscaledDeltaTime : Time.deltaTime;
				if (isOneShot && timer > duration) {
					enabled = false;
					isOneShot = false;
				}
			}
		}

		/// <summary>
		/// Sometimes you don't want to play till the end, use this to make this component disable itself after playing the full loop.
		/// </summary>

		public void PlayOneShot ()
		{
			// If already enabled, OnEnable is not called and the timer is not reset, so the one
			// shot ends once the running timer passes duration.
			isOneShot = true;
			enabled = true;
		}

		/// <summary>
		/// Gets the alpha at timer 0 - use it if you want to show the element later but without alpha effect during show/hide.
		/// </summary>
		public float GetInitialAlpha ()
		{
			return alpha.Evaluate (0f);
		}
	}
}
