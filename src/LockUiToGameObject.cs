/*
 * Each frame, moves posTransform to this object's own screen position under the chosen camera,
 * with z set to 0 and rotation and scale reset. The target follows this object without taking on
 * its orientation or size.
 */
using UnityEngine;

namespace SOLRETOR
{
    public class LockUiToGameObject : MonoBehaviour
    {
        public SceneCamera cam = SceneCamera.Intview;
        public Transform posTransform;
        public bool pixelPerfect;

        void Update()
        {
            Camera camera = PerFrameCache.FindSceneCamera(cam);
            if(camera != null && posTransform != null) {
                Vector3 pos = camera.WorldToScreenPoint(transform.position);
                if(pixelPerfect) {
                    pos.x = Mathf.Round(pos.x);
                    pos.y = Mathf.Round(pos.y);
                }
                pos.z = 0;
                posTransform.position = pos;
                posTransform.rotation = Quaternion.identity;
                posTransform.localScale = Vector3.one;
            }
        }
    }
}
