/*
 * Stretches a quad in front of a scene camera to cover the camera's orthographic view, and scrolls
 * the texture as the camera moves. Each Update places the quad distanceFromCamera along z from the
 * camera. It sizes the quad to 2·orthographicSize·aspect by 2·orthographicSize. It then shifts
 * mainTextureOffset by the camera's movement times cameraMoveResponse divided by orthographicSize.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLRETOR
{
	public class TilingBackground : MonoBehaviourExtended
	{
		public SceneCamera cam = SceneCamera.Intview;
		public float distanceFromCamera = 10f;
		public float cameraMoveResponse = 0.02f;
		public float textureScaleFactor = 1f;
		public int setSortingOrder = 0;
		public string setSortingLayerName = "Background";

		Renderer Renderer { get { return GetCachedComponent<Renderer>(); } }

		Material mat;

		void Start()
		{
			// sharedMaterial is edited directly, so offset and scale changes show on every
			// renderer using that material.
			mat = Renderer.sharedMaterial;
			if (!string.IsNullOrEmpty(setSortingLayerName))
			{
				Renderer.sortingLayerName = setSortingLayerName;
			}
			Renderer.sortingOrder = setSortingOrder;
		}

		/// <summary>
		/// Both start at zero, so the first frame's offset change is measured from the origin.
		/// </summary>
		float lastx;
		float lasty;

		void Update()
		{
			Camera c = PerFrameCache.FindSceneCamera(cam);
			if (c != null)
			{
				transform.position = c.transform.position + new Vector3(0f, 0f, distanceFromCamera);

				// camera.orthographicSize is vertical camera half-size.
				// aspect is how wide it is compared to height
				// Scale the plane to be visible with the entire viewport area.
				transform.localScale = new Vector3(c.orthographicSize * c.aspect, c.orthographicSize, 1f) * 2f;

				Vector2 texOffset = mat.mainTextureOffset;
				float realResponse = cameraMoveResponse / c.orthographicSize;
				texOffset.x += (transform.position.x - lastx) * realResponse;
				texOffset.y += (transform.position.y - lasty) * realResponse;
				lastx = transform.position.x;
				lasty = transform.position.y;
				mat.mainTextureOffset = texOffset;
				mat.mainTextureScale = Vector2.one * textureScaleFactor;
			}
		}
	}
}
