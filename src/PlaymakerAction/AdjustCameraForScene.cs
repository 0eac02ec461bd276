/*
 * Centres a camera on the origin and fits its vertical view to the scene height from
 * SceneCharacteristics. It uses the CameraController when one is present and otherwise sets the
 * camera's orthographic size directly.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("...")]
    public class AdjustCameraForScene : FsmStateAction
    {
        [RequiredField]
        [CheckForComponent(typeof(Camera))]
        public FsmOwnerDefault gameObject;

        [RequiredField]
        [ObjectType(typeof(SceneCharacteristics))]
        public FsmObject sceneCharacteristics;

        public bool everyFrame;

        public override void OnEnter()
        {
            // Components are fetched once on entry and reused by every later DoIt call, including
            // per-frame ones.
            var go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go != null)
            {
                cachedCamera = go.GetComponent<Camera>();
                cachedCameraController = go.GetComponent<CameraController>();
            }

            DoIt();
            if (!everyFrame)
                Finish();
        }

        public override void OnUpdate()
        {
            DoIt();
        }

        void DoIt()
        {
            var sc = sceneCharacteristics.Value as SceneCharacteristics;
            if (sc == null)
                return;

            // The controller takes precedence. The raw camera is set only when no CameraController
            // exists.
            if (cachedCameraController != null)
            {
                cachedCameraController.SetTargetPosition(Vector3.zero, true);
                // Orthographic size is half the visible height, so a scene height of 20 gives a
                // zoom of 10.
                cachedCameraController.SetTargetZoom(sc.height / 2f, true);
            }
            else if (cachedCamera != null)
                cachedCamera.orthographicSize = sc.height / 2f;
        }

        CameraController cachedCameraController;
        Camera cachedCamera;
    }
}
