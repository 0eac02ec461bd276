/*
 * Writes the frames per second, computed from unscaled frame time, into a UI text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowFramerate : MonoBehaviour {
	public Text text;
	void OnGUI() {
		float f = 1 / Time.unscaledDeltaTime;
		text.text = f.ToString("#.#");
	}
}
