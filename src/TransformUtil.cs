/*
 * Helpers for Unity transform hierarchies: searching up the parent chain for a component, turning
 * a RectTransform into a screen-pixel rectangle, collecting tagged components below a transform,
 * and building a slash-separated path.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SOLRETOR
{
	public static class TransformUtil
	{
		public static T FindUpwards<T>(this Transform t) where T : Component
		{
			if (t == null)
			{
				return null;
			}

			T found = t.GetComponent<T>();
			if (found != null)
			{
				return found;
			}

			return FindUpwards<T>(t.parent);
		}

		/// <summary>
		/// The predicate receives GetComponent's result at every level, which can be null, so it
		/// must handle null itself.
		/// </summary>
		public static T FindUpwards<T>(this Transform t, System.Predicate<T> p) where T : Component
		{
			if (t == null)
			{
				return null;
			}

			T found = t.GetComponent<T>();
			if (p(found))
			{
				return found;
			}

			return FindUpwards<T>(t.parent, p);
		}

		public static Rect RectTransformToPixelRect(RectTransform rectTransform, Camera canvasCamera)
		{
			Vector3[] corners = new Vector3[4];
			rectTransform.GetWorldCorners(corners);
			// Corners come back as bottom-left, top-left, top-right and bottom-right, so indices 0
			// and 2 are opposite corners.
			Vector2 bottomLeft = RectTransformUtility.WorldToScreenPoint(canvasCamera, corners[0]);
			Vector2 topRight = RectTransformUtility.WorldToScreenPoint(canvasCamera, corners[2]);
			return new Rect(bottomLeft.x, bottomLeft.y, topRight.x - bottomLeft.x, topRight.y - bottomLeft.y);
		}

		public static List<T> GetChildrenWithTag<T>(Transform t, string tag) where T : Component
		{
			if (string.IsNullOrEmpty(tag))
			{
				return new List<T>(0);
			}

			List<T> result = new List<T>();
			T[] children = t.GetComponentsInChildren<T>();
			foreach (T child in children)
			{
				if (child.tag == tag)
				{
					result.Add(child);
				}
			}
			return result;
		}

		/// <summary>
		/// Stops below root, so root's own name is left out; for A/B/C with root A the result is
		/// "B/C".
		/// </summary>
		public static string GetPath(Transform transform, Transform root = null)
		{
			string path = transform.name;
			while (transform.parent != null && transform.parent != root)
			{
				transform = transform.parent;
				path = transform.name + "/" + path;
			}
			return path;
		}
	}
}
