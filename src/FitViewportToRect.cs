/*
 * Each frame sizes this camera's pixel rectangle to match a UI RectTransform on screen, so the
 * camera renders only inside that rectangle. The rectangle's world corners are turned into screen
 * pixels according to the parent canvas's render mode, and the camera's rotation is optionally
 * reset.
 */
using System;
using UnityEngine;

namespace SOLRETOR
{
    [RequireComponent(typeof (Camera))]
    public class FitViewportToRect : MonoBehaviourExtended
    {
        public CachedComponentProvider sourceRect;
        public bool keepUpside = true;

        private Vector3[] corners = new Vector3[4];


        void Start()
        {
            Fit();
        }


        void Update()
        {
            Fit();
        }

        private void Fit()
        {
            var cam = GetCachedComponent<Camera>();
            var rt = sourceRect.GetCachedComponent<RectTransform>();
            var canvas = sourceRect.GetCachedComponentInParent<Canvas>();

            // If any of the three components is missing, the camera is left unchanged without an
            // error.
            if (canvas != null && rt != null && cam != null)
            {
                // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so corners
                // 0 and 2 span the rectangle.
                rt.GetWorldCorners(corners);

                Vector2 pos1, pos2;
                switch (canvas.renderMode)
                {
                    case RenderMode.ScreenSpaceCamera:
                        pos1 = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, corners[0]);
                        pos2 = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, corners[2]);

                        break;
                    case RenderMode.ScreenSpaceOverlay:
                        // In overlay mode world positions already are screen pixels.
                        pos1 = corners[0];
                        pos2 = corners[2];
                        break;
                    default:
                        // World-space canvases have no fixed screen rectangle, so they are
                        // refused.
                        throw new Exception("This script doesn't work with canvas render mode: " + canvas.renderMode);
                        
                }

                Rect pixRect = cam.pixelRect;
                pixRect.x = pos1.x;
                pixRect.y = pos1.y;
                // Corners at (100, 50) and (500, 350) give a rect at x 100, y 50, 400 wide and 300
                // high.
                pixRect.width = pos2.x - pos1.x;
                pixRect.height = pos2.y - pos1.y;
                cam.pixelRect = pixRect;


                if (keepUpside)
                {
                    // Reset on every fit, so any rotation applied elsewhere lasts at most until
                    // the next Update.
                    transform.rotation = Quaternion.identity;
                }
            }
        }
    }
}
