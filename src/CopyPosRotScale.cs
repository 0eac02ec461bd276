/*
 * Each frame, copies the selected transform properties of a source object onto this one. Nothing
 * is copied while the source is missing or inactive in the hierarchy. Copies run in field order,
 * so the world position overrides localPosition when both are set.
 */
using UnityEngine;

namespace SOLRETOR
{
	public class CopyPosRotScale : MonoBehaviour
	{
		public GameObject source;

		public bool localPosition;
		public bool position;
		public bool localRotation;
		public bool rotation;
		public bool localScale;

		/// <summary>
		/// Cached own transform, fetched on first Update.
		/// </summary>
		Transform t;

		void Update()
		{
			if (t == null)
				t = transform;

			Transform sourceTransform = null;

			if (source != null && source.activeInHierarchy)
				sourceTransform = source.transform;

			if (sourceTransform == null)
				return;

			if (localPosition)
				t.localPosition = sourceTransform.localPosition;

			if (position)
				t.position = sourceTransform.position;

			if (localRotation)
				t.localRotation = sourceTransform.localRotation;

			if (rotation)
				t.rotation = sourceTransform.rotation;

			if (localScale)
				t.localScale = sourceTransform.localScale;
		}
	}
}
