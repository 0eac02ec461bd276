/*
 * Turns off cameras while the state is active and turns them back on when it exits. The array
 * captured in OnEnter is the only record used by OnExit. Cameras created during loading are never
 * touched, and cameras on inactive objects are not found, so they are left alone in both steps.
 */
namespace SOLRETOR.PlaymakerAction
{
    using UnityEngine;
    using HutongGames.PlayMaker;
    using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

    [ActionCategory("SOLRETOR")]
    [Tooltip("Disables all cameras except LoadingCamera on enter, re-enabled on exit")]
    public class DisableCamerasWhileLoading : FsmStateAction
    {
        Camera [] allCameras;

        public override void OnEnter()
        {
            allCameras = Object.FindObjectsOfType<Camera>();

            foreach (Camera c in allCameras)
            {
                // Cameras are matched by tag only; any camera tagged "Loading screen panel" stays
                // as it was.
                if (c.tag != "Loading screen panel")
                {
                    c.enabled = false;
                }
            }            
        }

        public override void OnExit()
        {
            foreach (Camera c in allCameras)
            {
                // Every captured camera that still exists is enabled on exit, including ones that
                // were disabled before loading began.
                if (c != null)
                {
                    c.enabled = true;
                }
            }
        }
    }
}
