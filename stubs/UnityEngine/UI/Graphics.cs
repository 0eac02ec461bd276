// Stand-in for the engine's UI graphics (Graphic, Text, Image, RawImage) and the GraphicRaycaster: values only, nothing is drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public abstract class Graphic : UIBehaviour {
		public Color color = Color.white;
		public bool raycastTarget = true;
		public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic {
		public string text = "";
		public Font font;
		public int fontSize = 14;
		public HorizontalWrapMode horizontalOverflow;
		public VerticalWrapMode verticalOverflow;
	}

	public class Image : MaskableGraphic {
		public Sprite sprite;
		float fill = 1f;
		public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
	}

	public class RawImage : MaskableGraphic {
		public Texture texture;
	}

	// Answers the active raycast-target Graphics under this object whose rect contains the pointer, last drawn first.
	public class GraphicRaycaster : UIBehaviour {
		public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) {
			var canvas = GetComponent<Canvas>();
			var cam = canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
			var graphics = GetComponentsInChildren<Graphic>();
			for (int i = graphics.Length - 1; i >= 0; i--) {
				var g = graphics[i];
				var rt = g.rectTransform;
				if (!g.isActiveAndEnabled || !g.raycastTarget || rt == null || !RectTransformUtility.RectangleContainsScreenPoint(rt, eventData.position, cam)) continue;
				resultAppendList.Add(new RaycastResult { gameObject = g.gameObject, screenPosition = eventData.position });
			}
		}
	}
}
