/*
 * Sizes, animates and tints one ship entry in the enemy fleet panel. Each Update forces the item's
 * rect to width by height. It takes a current height between minimizedHeight and height from
 * openness, and moves the localOffset child's top edge down by the difference. openness changes by
 * animDirection·animSpeed per unscaled second, clamped to 0..1. Colour changes are applied to
 * every child Image and Text, including inactive ones.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLRETOR.UI
{
	public class EnemyFleetPanelUI_ShipItem : MonoBehaviour
	{
		public int height = 200;
		public int width = 200;
		public int minimizedHeight = 86;

		public Text shipName;
		public Text className;
		public Image weaponTypeIcon;
		public RectTransform cameraDrawArea;
		public GameObject maxViewInfoContainer;

		public Image healthBar;
		public Text health;
		public GameObject shieldsContainer;
		public Image shieldsBar;
		public Text shields;
		public Text attack;
		public Text accuracy;
		public Text dodge;
		public Image statusBar;
		public Text status;
		public Button minimizeButton;
		public RectTransform localOffset;
		public GameObject raisingTextContainer;

		[Range(0f, 1f)]
		public float openness = 1f;
		public float animSpeed = 4f;
		public float animDirection = 1f;
		public bool lastUiOverMothership;

		public Color color = Color.white;
		Color lastColor = Color.white;

		RectTransform rt;
		RectTransform localOffsetRt;

		public System.Action onPointerEnter;
		public System.Action onPointerExit;

		public void OnPointerEnter()
		{
			if (onPointerEnter != null)
			{
				onPointerEnter();
			}
		}

		public void OnPointerExit()
		{
			if (onPointerExit != null)
			{
				onPointerExit();
			}
		}

		void Start () 
		{
			rt = transform as RectTransform;
			localOffsetRt = localOffset;
		}

		void Update () 
		{
			if (rt.rect.height != height)
			{
				rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
			}

			if (rt.rect.width != width)
			{
				rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
			}

			// Odd heights are bumped to even; openness 0.5 lerps 86..200 to 143, which becomes 144
			// and gives a push of -56.
			int currHeight = Mathf.RoundToInt(Mathf.Lerp(minimizedHeight, height, openness));
			if (currHeight % 2 == 1)
			{
				currHeight += 1;
			}

			float bottomPush = currHeight - height;

			localOffsetRt.offsetMin = new Vector2(localOffsetRt.offsetMin.x, 0f);
			localOffsetRt.offsetMax = new Vector2(localOffsetRt.offsetMax.x, bottomPush);

			// Unscaled time keeps the open and close animation running while the game is paused.
			openness = Mathf.Clamp01(openness + animDirection * animSpeed * Time.unscaledDeltaTime);

			if (lastColor != color)
			{
				Image[] imgs = GetComponentsInChildren<Image>(includeInactive: true);
				foreach (Image i in imgs)
				{
					i.color = color;
				}
				Text[] texts = GetComponentsInChildren<Text>(includeInactive: true);
				foreach (Text t in texts)
				{
					t.color = color;
				}
				lastColor = color;
			}
		}
	}
}
