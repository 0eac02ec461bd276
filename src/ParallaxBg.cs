/*
 * Each frame places the object at the scene camera's X and Y times factor, keeping its local Z. A
 * camera x of 10 with factor 0.5 gives 5, so 0 stays put and 1 follows the camera fully.
 */
using UnityEngine;

namespace SOLRETOR
{
    public class ParallaxBg : MonoBehaviour
    {
        public SceneCamera sceneCamera;
        [Range(0, 1)]
        public float factor = 0.5f;

        void Update()
        {
            var cam = PerFrameCache.FindSceneCamera(sceneCamera);
            if (cam != null)
            {
                transform.localPosition = new Vector3(cam.transform.position.x * factor, 
                                                        cam.transform.position.y * factor,
                                                        transform.localPosition.z);
            }
        }
    }
}
