/*
 * Sets the camera's orthographic size from the scene height, once on enable and again every frame
 * while everyFrame is set.
 */
using UnityEngine;

namespace SOLRETOR
{
	[RequireComponent(typeof(Camera))]
	public class SetZoomFromSceneCharacteristics : MonoBehaviourExtended
	{
		public SceneCharacteristics sceneCharacteristics;
		public float extraZoom;

		public bool everyFrame;

		void OnEnable()
		{
			Set();
		}

		void Update()
		{
			if( everyFrame ) {
				Set();
			}
		}

		void Set()
		{
			var cam = this.GetCachedComponent<Camera>();
			// Orthographic size is half the view height; a height of 20 with extraZoom 1 gives 11.
			if( sceneCharacteristics != null && cam != null ) {
				// each 1 unit of height has a 1 unit scale
				cam.orthographicSize = sceneCharacteristics.height / 2f + extraZoom;
			}
		}
	}
}
