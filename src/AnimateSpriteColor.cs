/*
 * Sets the colour of this object's Image and SpriteRenderer each frame from four per-channel
 * curves sampled at timer / duration. On enable the timer starts at zero or at a random point
 * within one duration. PlayOneShot turns the component back on, and it turns itself off once the
 * timer passes duration.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLRETOR
{
	public class AnimateSpriteColor : MonoBehaviourExtended
	{
		public bool randomizeStart;
		public bool realTime;
		public AnimationCurve red = AnimationCurve.Linear (0f, 1f, 1f, 1f);
		public AnimationCurve green = AnimationCurve.Linear (0f, 1f, 1f, 1f);
		public AnimationCurve blue = AnimationCurve.Linear (0f, 1f, 1f, 1f);
		public AnimationCurve alpha = AnimationCurve.Linear (0f, 1f, 1f, 1f);
		public float duration = 1f;

		private float timer;
		private bool isOneShot;

		private Image Image {
			get {
				return GetCachedComponent<Image> ();
			}
		}

		private SpriteRenderer SpriteRenderer {
			get {
				return GetCachedComponent<SpriteRenderer> ();
			}
		}

		private void OnEnable ()
		{
			timer = randomizeStart ? Random.Range (0f, duration) : 0f;
			UpdateColor ();
		}
		
		private void Update ()
		{
			UpdateColor ();
		}

		private void UpdateColor ()
		{
			// A duration of zero or less would make the curve position a division by zero, so the
			// colour is left unchanged and the timer stops.
			if (duration > 0f) {
				Color c = new Color (red.Evaluate (timer / duration), green.Evaluate (timer / duration), 
			                     blue.Evaluate (timer / duration), alpha.Evaluate (timer / duration));
				if (Image != null) {
					Image.color = c;
				}
				if (SpriteRenderer != null) {
					SpriteRenderer.color = c;
				}
				// The timer keeps growing and is never wrapped here, so each curve's wrap mode
				// decides the colour past one loop; for example, timer 1.5 with duration 1 samples
				// the curves at 1.5.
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
			isOneShot = true;
			enabled = true;
		}
	}
}
