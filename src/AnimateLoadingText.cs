using UnityEngine;
using UnityEngine.UI;

public class AnimateLoadingText : MonoBehaviour {

	public Text loadingText;

	private float timer;

	// Use this for initialization
	void Start ()
	{
		timer = 0f;
	}
	
	// Update is called once per frame
	void Update () {
		if (loadingText != null) {
			// The dot count is the whole seconds elapsed, 0 to 3. At timer 2.7 this shows "Loading
			// ..".
			loadingText.text = "Loading " + "".PadRight((int)timer, '.');
			timer += Time.deltaTime;
			if (timer >= 4f) {
				timer = 0f;
			}
		}
	}
}
