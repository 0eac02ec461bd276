/*
 * Each frame, scales this object to cover the orthographic view of the nearest parent Camera. It
 * also tiles its texture so that one texture height matches one screen pixel.
 */
using UnityEngine;

namespace SOLRETOR
{
    public class KeepScanlineSize : MonoBehaviourExtended
    {
        Camera Camera
        {
            get
            {
                return GetCachedComponentInParent<Camera>(true);
            }
        }

        Renderer Renderer
        {
            get
            {
                return GetCachedComponent<Renderer>(true);
            }
        }

        void Update()
        {
            Camera cam = Camera;
            if (cam != null)
            {
                // An orthographic camera sees 2 × orthographicSize vertically and that times
                // aspect horizontally, which explains the factor of 2.
                transform.localScale = new Vector3(cam.orthographicSize*cam.aspect, cam.orthographicSize, 1)*2;
                // The repeat count is the screen height divided by the texture height. A
                // 1080-pixel screen with a 4-pixel texture gives 270 repeats.
                Renderer.material.mainTextureScale = Vector2.one*Screen.height/Renderer.material.mainTexture.height;
            }
        }

    }
}
