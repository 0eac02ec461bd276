/*
 * Lets the user drag a UI panel by this handle and remembers where it was dropped. Start restores
 * a stored position, the drag callbacks move the panel by the cursor offset, and OnEndDrag stores
 * the result when uniqueSaveTag is set.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace SOLRETOR
{
	public class DragHandle : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public RectTransform draggable;
		public int screenEdgeKeepout = 10;
		public string uniqueSaveTag;
		public const string SAVE_PATH = "ui layout.txt";

		Vector2 originalPos;

		void Start()
		{
			originalPos = draggable.anchoredPosition;
			if (!string.IsNullOrEmpty(uniqueSaveTag) && ES2.Exists(GetSaveFullPath()))
			{
				draggable.anchoredPosition = ES2.Load<Vector2>(GetSaveFullPath());
			}
		}

		Vector2 startUiPos, startMousePos;

		public void OnBeginDrag(PointerEventData eventData)
		{
			startUiPos = draggable.anchoredPosition;
			startMousePos = Input.mousePosition;
		}
		public void OnDrag(PointerEventData eventData)
		{
			UpdatePos();
		}
		public void OnEndDrag(PointerEventData eventData)
		{
			UpdatePos();

			if (!string.IsNullOrEmpty(uniqueSaveTag))
			{
				ES2.Save(draggable.anchoredPosition, GetSaveFullPath());
			}
		}

		[ContextMenu("RevertPosition")]
		public void RevertPosition()
		{
			// Only the on-screen position is reset; the stored entry stays until the next drag
			// ends.
			draggable.anchoredPosition = originalPos;
		}

		void UpdatePos()
		{
			// Clamping the cursor to the keepout margin stops the panel following it into the last
			// few screen pixels.
			Vector2 mousePos = new Vector2(Mathf.Clamp(Input.mousePosition.x, screenEdgeKeepout, Screen.width - screenEdgeKeepout),
				Mathf.Clamp(Input.mousePosition.y, screenEdgeKeepout, Screen.height - screenEdgeKeepout));
			draggable.anchoredPosition = startUiPos + mousePos - startMousePos;
		}

		string GetSaveFullPath()
		{
			// The key includes the resolution, so each screen size keeps its own layout, e.g. "ui
			// layout.txt?tag=map_1920x1080".
			return SAVE_PATH + "?tag=" + uniqueSaveTag + "_" + Screen.width + "x" + Screen.height;
		}
	}

}
