/*
 * Scales a LineRenderer's width with the orthographic size of the chosen scene camera, so a beam
 * keeps a similar on-screen thickness as the view zooms. The width is recomputed only when the
 * size changes.
 */
using UnityEngine;

namespace SOLRETOR.Battle
{
	public class BeamSizeCorrector : MonoBehaviour
	{
		////////////////////////////////////////////////////////////////////////
		// parameters
		////////////////////////////////////////////////////////////////////////

		public LineRenderer lineRenderer;
		public SceneCamera cam = SceneCamera.Intview;
		public float factor = 1;
		public float linearity;


		////////////////////////////////////////////////////////////////////////
		// states
		////////////////////////////////////////////////////////////////////////

		private float lastOrthographicSize;


		////////////////////////////////////////////////////////////////////////
		// methods
		////////////////////////////////////////////////////////////////////////

		private void Update()
		{
			Camera camera = PerFrameCache.FindSceneCamera(cam);
			if (camera != null)
			{
				if (lastOrthographicSize != camera.orthographicSize)
				{
					// For example, size 5, linearity 1 and factor 0.1 give a multiplier of 0.6.
					lineRenderer.widthMultiplier = (camera.orthographicSize + linearity) * factor;
					lastOrthographicSize = camera.orthographicSize;
				}
			}
		}
	}
}
