/*
 * Each frame, places this UI object at the screen position of sourceTransform as seen by the
 * chosen scene camera, plus a fixed screenOffset.
 */
using UnityEngine;

namespace SOLRETOR
{
    public class LinkUItoGO : MonoBehaviour
    {
        public SceneCamera cam = SceneCamera.Intview;
        public Transform sourceTransform;
        public bool pixelPerfect;
        public bool setLocalPosition;
        public Vector3 screenOffset;

        void Start()
        {
            UpdatePosition();
        }

        void Update()
        {
            UpdatePosition();
        }

        void UpdatePosition()
        {
            Camera camera = PerFrameCache.FindSceneCamera(cam);
            if(camera != null && sourceTransform != null) {
                Vector3 pos = camera.WorldToScreenPoint(sourceTransform.position) + screenOffset;
                if(pixelPerfect) {
                    pos.x = Mathf.Round(pos.x);
                    pos.y = Mathf.Round(pos.y);
                }	
                // The depth from WorldToScreenPoint is dropped; z comes only from screenOffset.
                pos.z = screenOffset.z;

                if(setLocalPosition) {
                    // Moves the origin to the screen centre using integer halves: on a 1920x1080
                    // screen, point (960,540) becomes local (0,0).
                    transform.localPosition = pos - new Vector3(Screen.width/2,Screen.height/2,0);
                } else {
                    transform.position = pos;
                }
            }
        }
    }
}
