/*
 * Each frame keeps a background under the scene camera and scales it with the camera's
 * orthographic size, so zooming does not change its on-screen size.
 */
using UnityEngine;

namespace SOLRETOR
{
    public class FixedBg : MonoBehaviour
    {
        public SceneCamera sceneCamera;
        public float zoom = 1f;
        
        // Update is called once per frame
        void Update()
        {
            Camera cam = PerFrameCache.FindSceneCamera(sceneCamera);
            if (cam != null)
            {
                // The camera's world x and y go into localPosition while this object keeps its own
                // z.
                transform.localPosition = new Vector3(cam.transform.position.x, cam.transform.position.y,
                    transform.localPosition.z);
                // Orthographic size 5 with zoom 2 gives a uniform scale of 10.
                transform.localScale = cam.orthographicSize * zoom * Vector3.one;

            }
        }
    }
}
