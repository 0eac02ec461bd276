using UnityEngine;

namespace SOLRETOR
{
	/// <summary>
	/// Tweak to make zoomed sprites, mostly the blackhole rim in starmap, look better.
	/// </summary>
	public class SetMipMapBias : MonoBehaviour
	{
		public float bias = 1;

		/// <summary>
		/// Also runnable from the inspector context menu.
		/// </summary>
		[ContextMenu("Set now")]
		protected void Start()
		{
			// Changes the shared texture, so every sprite using it gets the same bias.
			var sr = GetComponent<SpriteRenderer>();
			if( sr != null ) {
				var s = sr.sprite;
				if( s != null ) {
					var t = s.texture;
					if( t != null ) {
						t.mipMapBias = bias;
					}
				}
			}
		}
	}
}
