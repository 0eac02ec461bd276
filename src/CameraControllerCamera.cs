/*
 * Must sit on a camera so Unity calls OnPostRender, which it forwards to the CameraController that
 * applies pan and zoom there.
 */
using UnityEngine;

namespace SOLRETOR
{
    public class CameraControllerCamera : MonoBehaviour
    {
        public CameraController cameraController;

        private void OnPostRender()
        {
            this.cameraController.OnPostRender();
        }
    }
}
