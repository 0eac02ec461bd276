/*
 * Keeps this RectTransform's local position, width or height in step with a source RectTransform.
 * It runs on enable, in LateUpdate after all Update calls, and from the editor context menu. The
 * source's RectTransform is fetched again only when the source object changes or goes inactive.
 */
using UnityEngine;

namespace SOLRETOR
{
	public class CopyTransformRect : MonoBehaviour
	{
		public GameObject source;
		RectTransform st; // Source Transform
		int lastSourceInstanceID;

		public bool position;
		public bool width;
		public bool height;

		RectTransform t; // My Transform

		void OnEnable()
		{
			DoIt();
		}

		void LateUpdate()
		{
			DoIt();
		}

		[ContextMenu("Do it now")]
		void DoIt()
		{
			if (t == null)
				t = GetComponent<RectTransform>();

			if (source != null && source.activeInHierarchy)
			{
				// Comparing instance IDs notices when a different object is assigned to source, so
				// the cached RectTransform isn't left pointing at the old one.
				if (st == null || lastSourceInstanceID != source.GetInstanceID())
				{
					st = source.GetComponent<RectTransform>();
					lastSourceInstanceID = source.GetInstanceID();
				}
			}
			else
				st = null;

			if (st == null)
				return;

			if (position)
				t.localPosition = st.localPosition;

			// Width and height are set through the current anchors, so anchored layouts stay
			// consistent.
			if (width)
				t.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, st.rect.width);

			if (height)
				t.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, st.rect.height);
		}
	}
}
