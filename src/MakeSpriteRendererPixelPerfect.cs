/*
 * Scales this object each frame so that its size matches screen pixels under an orthographic scene
 * camera. It can also pin the rotation upright.
 */
using UnityEngine;

namespace SOLRETOR
{
    public class MakeSpriteRendererPixelPerfect : MonoBehaviour
    {
        public SceneCamera cam = SceneCamera.Starmap;
        public bool keepUpright;
        public float pixelsPerUnit = 1;

        void OnEnable()
        {
            UpdateSize();
        }

        void Update()
        {
            UpdateSize();
        }

        [ContextMenu("Update size now")]
        void UpdateSize()
        {
            Camera cam = PerFrameCache.FindSceneCamera(this.cam);
            if(cam != null) {
                float worldUnitsPerPixel = cam.orthographicSize * 2 / Screen.height;
                // Example: orthographicSize 5 on a 1000 px high screen gives 0.01 world units per
                // pixel; with pixelsPerUnit 100 the scale is 1.
                float ratio = worldUnitsPerPixel * pixelsPerUnit;
                transform.localScale = ratio * Vector3.one;
            }
            // This runs even when no camera is found.
            if(keepUpright) {
                transform.rotation = Quaternion.Euler(0, 0, 0);
            }
        }
    }
}
