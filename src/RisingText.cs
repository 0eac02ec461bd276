// A short text that rises from an object and fades out, then destroys itself: a TextMesh in the world or a UI Text under a canvas object.
using UnityEngine;
using UnityEngine.UI;

namespace SOLRETOR {
	public class RisingText : MonoBehaviour {
		public enum Space { World, UI }

		// Seconds to live and units a second to rise; callers may change both after FireAndForget.
		public float lifetime = 1;
		public float speed = 1;

		Text uiText;
		TextMesh worldText;
		Color color;
		float timer;

		/// <summary>
		/// World: starts at go's position plus pos and does not follow go. UI: a child of go (which must be under a
		/// canvas) at local position pos. Font and size come from GlobalVisualSettings.
		/// </summary>
		public static RisingText FireAndForget(GameObject go, string text, Color color, Space space, Vector2 pos = default(Vector2)) {
			GlobalVisualSettings vs = GlobalVisualSettings.Instance;
			Font font = vs != null && vs.risingTextFont != null ? vs.risingTextFont : Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
			int size = vs != null ? vs.risingTextSize : 16;

			GameObject spawned;
			RisingText rt;
			if (space == Space.UI) {
				spawned = new GameObject("Rising text", typeof(RectTransform));
				spawned.layer = LayerMask.NameToLayer("UI");
				spawned.transform.SetParent(go.transform, false);
				spawned.transform.localPosition = pos;
				spawned.transform.localScale = Vector3.one;
				rt = spawned.AddComponent<RisingText>();
				rt.uiText = spawned.AddComponent<Text>();
				rt.uiText.text = text;
				rt.uiText.font = font;
				rt.uiText.fontSize = size;
				rt.uiText.raycastTarget = false;
				rt.uiText.horizontalOverflow = HorizontalWrapMode.Overflow;
				rt.uiText.verticalOverflow = VerticalWrapMode.Overflow;
			} else {
				spawned = new GameObject("Rising text");
				spawned.transform.position = go.transform.position + (Vector3)pos;
				rt = spawned.AddComponent<RisingText>();
				rt.worldText = spawned.AddComponent<TextMesh>();
				rt.worldText.text = text;
				rt.worldText.font = font;
				rt.worldText.fontSize = size;
			}
			rt.color = color;
			rt.SetColor(color);
			return rt;
		}

		void SetColor(Color c) {
			if (uiText != null) uiText.color = c;
			if (worldText != null) worldText.color = c;
		}

		// Unscaled time, so the text still leaves while the game is paused.
		void Update() {
			timer += Time.unscaledDeltaTime;
			transform.localPosition += Vector3.up * speed * Time.unscaledDeltaTime;
			Color c = color;
			c.a = color.a * Mathf.Clamp01(1 - timer / lifetime);
			SetColor(c);
			if (timer >= lifetime) Destroy(gameObject);
		}
	}
}
