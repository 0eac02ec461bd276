/*
 * Shows a UI Text on a tagged canvas that follows this object's screen position. OnEnable creates
 * the label and, if the canvas or global settings are missing, Update retries until they exist;
 * OnDisable destroys it. Each frame Update copies the text and color and places the label at the
 * camera's screen point plus screenPixelOffset. It hides the label while no camera is found.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLRETOR
{
	public class WorldSpaceUIText : MonoBehaviour
	{
	public SceneCamera sceneCamera = SceneCamera.Starmap;
	public string text;
	public Color color;
	public int uiElementOrder;
	public string uiCanvasName = "Canvas root";
	public bool pixelPerfect;

	public Vector2 screenPixelOffset = new Vector2(17, 9);

	private Text spawnedUiText;
	private bool lateInitialize;

	private void OnEnable()
	{
		bool initializedSuccessfully = TryToShow();
		if (!initializedSuccessfully)
			lateInitialize = true;
	}
	
	private void OnDisable()
	{
		lateInitialize = false;

		// Destroying the label and clearing the reference lets the next OnEnable create a new one.
		if (spawnedUiText != null)
		{
			if (spawnedUiText.gameObject != null)
				Destroy(spawnedUiText.gameObject);

			spawnedUiText = null;
		}
	}

	private bool TryToShow()
	{
		// uiCanvasName is used as a tag, not as an object name.
		GameObject canvas = GameObject.FindGameObjectWithTag(uiCanvasName);
		GlobalVisualSettings visualSettings = GlobalVisualSettings.Instance;
		if (canvas == null || visualSettings == null) return false;

		GameObject spawned = new GameObject("WorldSpaceUIText (" + name + ")", typeof(RectTransform));
		spawned.layer = LayerMask.NameToLayer("UI");
		spawnedUiText = spawned.AddComponent<Text>();
		spawnedUiText.color = color;
		spawnedUiText.text = text;
		spawnedUiText.raycastTarget = false;
		spawnedUiText.horizontalOverflow = HorizontalWrapMode.Overflow;
		spawnedUiText.verticalOverflow = VerticalWrapMode.Overflow;
		// The top-left pivot makes the offset measure from the label's top-left corner.
		spawnedUiText.GetComponent<RectTransform>().pivot = new Vector2(0, 1);
		// Falls back to the built-in Arial font when no rising-text font is set.
		spawnedUiText.font = visualSettings != null && visualSettings.risingTextFont != null ? visualSettings.risingTextFont : Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
		
		spawnedUiText.transform.SetParent(canvas.transform);
		spawnedUiText.transform.localScale = Vector3.one;
		
		spawned.AddComponent<UIElementOrder>().order = uiElementOrder;
		// Placed among the canvas children by uiElementOrder, so it layers with other ordered
		// elements.
		SOLRETOR.UIElementOrder.SetRightSiblingIndex(canvas, spawned);

		return true;
	}

	protected void Update()
	{
		if (lateInitialize)
		{
			if (TryToShow())
				lateInitialize = false;
		}

		// Stops when the label was never created or has been destroyed.
		if (spawnedUiText == null || spawnedUiText.gameObject == null) return;

		if (spawnedUiText.text != text) spawnedUiText.text = text;
		if (spawnedUiText.color != color) spawnedUiText.color = color;

		Camera camera = PerFrameCache.FindSceneCamera(sceneCamera);
		if (camera != null)
		{
			if (!spawnedUiText.gameObject.activeSelf)
				spawnedUiText.gameObject.SetActive(true);

			Vector3 pos = camera.WorldToScreenPoint(transform.position);
			if (pixelPerfect)
			{
				pos.x = Mathf.Round(pos.x);
				pos.y = Mathf.Round(pos.y);
			}

			pos.z = 0;

			// Moves the origin from the bottom-left corner to the screen centre, then adds the
			// offset. On a screen 1920 wide, x 1000 with offset 17 gives 1000 - (960 - 17) = 57.
			// The halves use integer division.
			pos.x -= Screen.width / 2 - screenPixelOffset.x;
			pos.y -= Screen.height / 2 - screenPixelOffset.y;

			spawnedUiText.transform.localPosition = pos;
			spawnedUiText.transform.rotation = Quaternion.identity;
			spawnedUiText.transform.localScale = Vector3.one;
		}
		else if (spawnedUiText.gameObject.activeSelf)
			spawnedUiText.gameObject.SetActive(false);
	}
	}
}
