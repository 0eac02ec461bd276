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

		Transform t;

		void Update()
		{
			if (t == null)
				t = transform;

			Transform guard = null;

			// An inactive or missing source leaves this transform unchanged.
			if (source != null && source.activeInHierarchy)
				guard = source.transform;

			if (guard == null)
				return;

			if (localPosition)
				t.localPosition = guard.localPosition;

			// World position runs after local position, so it wins when both are set.
			if (position)
				t.position = guard.position;

			if (localRotation)
				t.localRotation = guard.localRotation;

			if (rotation)
				t.rotation = guard.rotation;

			if (localScale)
				t.localScale = guard.localScale;
		}
	}
}
