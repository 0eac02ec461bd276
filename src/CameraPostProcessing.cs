using UnityEngine;

namespace SOLRETOR
{
	/// <summary>
	/// Allows swapping one or several possible cameras for postprocessing primarily on slow computers that aren't fast enough for postprocessing.
	/// Works best if the postprocessing camera is set up on start, so prefabs should be okay.
	/// 
	/// The lesser cameras have to do their own thing, for example QuickCameraOverviewController will still apply correct pan&zoom&searchAndSetCameraMainAsParent,
	/// and AmplifyCameraBridge will set proper motionblur, etc.
	/// </summary>
	[RequireComponent(typeof(CameraController))]
	public class CameraPostProcessing : MonoBehaviourExtended
	{
		public Camera[] cameraChoices;

		/// <summary>
		/// Starts at -1 so the first check always differs from any valid setting and forces an
		/// initial switch.
		/// </summary>
		int lastPostProcessing = -1;

		CameraController CameraController { get { return GetCachedComponent<CameraController>(true); } }

		void OnEnable()
		{
			CheckAndChange();
		}

		void Update()
		{
			CheckAndChange();
		}

		void CheckAndChange()
		{
			// Polled every frame, so a settings change takes effect on the next Update without any
			// event wiring.
			if (lastPostProcessing != Settings.PostProcessing)
			{
				ChangeTo(Settings.PostProcessing);
				lastPostProcessing = Settings.PostProcessing;
			}
		}

		void ChangeTo(int postProcessing)
		{
			if (cameraChoices == null || cameraChoices.Length == 0)
				return;

			// Out-of-range settings fall back to the first camera, e.g. setting 3 with two cameras
			// selects index 0.
			if (postProcessing < 0 || postProcessing >= cameraChoices.Length)
				postProcessing = 0;

			Camera oldTargetCamera = CameraController.targetCamera;
			Camera newTargetCamera = cameraChoices[postProcessing];

			// Zoom is carried over before the swap so the view does not jump when the quality
			// level changes.
			newTargetCamera.orthographicSize = oldTargetCamera.orthographicSize;

			CameraController.targetCamera = newTargetCamera;

			// Only the selected one should be active.
			for (int i = 0; i < cameraChoices.Length; i++)
				cameraChoices[i].gameObject.SetActive(i == postProcessing);
		}
	}
}
