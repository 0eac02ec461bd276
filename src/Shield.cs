/*
 * Holds a ship's current shield points, clamps them each frame to the parent Ship's maximum, and
 * plays a hit flash on request.
 */
using UnityEngine;

namespace SOLRETOR
{
	public class Shield : MonoBehaviourExtended
	{
		public AnimateSpriteAlpha hitAnimation;
		public bool overrideHitAnimation;

		public int ShieldPoints;

		/// <summary>
		/// Without a parent Ship this is 0, so Update clamps ShieldPoints down to 0.
		/// </summary>
		public int MaxShieldPoints {
			get {
				Ship s = this.GetCachedComponentInParent<Ship>();
				if( s == null ) {
					return 0;
				}
				return s.MaxShieldPoints;
			} // get
		} // MaxShieldPoints

		public bool HasGenerators {
			get {
				return true;
			}
		}

		public void PlayHitAnimation()
		{
			if( hitAnimation != null ) {
				var gvs = GlobalVisualSettings.Instance;
				// Unless overrideHitAnimation is set, the global visual settings overwrite this
				// animation's alpha and duration.
				if( !overrideHitAnimation && gvs != null ) {
					hitAnimation.alpha = gvs.shieldHitAlpha;
					hitAnimation.duration = gvs.shieldHitDuration;
				}
				var sr = hitAnimation.SpriteRenderer;
				var color = sr.color;
				color.a = hitAnimation.GetInitialAlpha();
				sr.color = color;
				hitAnimation.PlayOneShot();
			}
		} // PlayHitAnimation

		void Update()
		{
			if( ShieldPoints > MaxShieldPoints ) {
				ShieldPoints = MaxShieldPoints;
			}
		}

	} // class Shield
} // namespace SOLRETOR
