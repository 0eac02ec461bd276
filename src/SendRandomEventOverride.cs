/*
 * Debug hotkeys adjust a static override index: while Backspace is held, releasing PageUp raises
 * it and turns the override on, and releasing PageDown lowers it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLRETOR
{
	public class SendRandomEventOverride : MonoBehaviour
	{
		public static int overrideValue = -1;

		public Text debugText;

		public static bool useOverride;

		// Update is called once per frame
		void Update()
		{
			if( Input.GetKey(KeyCode.Backspace) && Input.GetKeyUp(KeyCode.PageUp) ) {
				overrideValue++;
				useOverride = true;
			}
			if( Input.GetKey(KeyCode.Backspace) && Input.GetKeyUp(KeyCode.PageDown) ) {
				overrideValue--;
				if( overrideValue < 0 ) {
					overrideValue = -1;
					useOverride = false;
				}
			}

			if( debugText.gameObject.activeSelf != useOverride ) {
				debugText.gameObject.SetActive(useOverride);
			}

			// Shown one-based: the first PageUp moves the value from -1 to 0, which displays as 1.
			debugText.text = "SendRandomEvent override " + (overrideValue+1);
		}
	}
}
