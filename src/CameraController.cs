/*
 * Drives an orthographic camera through a target position and zoom. Update changes them from input
 * or tracking; OnPostRender moves the camera toward them, smoothed or at once. With no tracked
 * object, middle-mouse drag, screen edges, WASD and the arrow keys pan, and the wheel zooms within
 * limits unless a fixed tracking zoom applies. The target is clamped to the scene area. With
 * tracking stack on, the free view is stored when tracking starts and restored when it stops. Pan
 * and zoom speeds scale with orthographic size, so on-screen speed stays steady at any zoom.
 */
using UnityEngine;

namespace SOLRETOR
{
    public class CameraController : MonoBehaviour
    {
        ////////////////////////////////////////////////////////////////////////
        // Parameters
        ////////////////////////////////////////////////////////////////////////

        /////////////////////////////////////////////////
        // zoom

        public float zoomMin = 2;
        public float zoomMax = 20;

        public bool panOnMouseDrag = true;
        /// <summary>
        /// Extra drag in percent: 10 moves the view 1.1 times the mouse movement.
        /// </summary>
        public float mouseDragOverdrive = 10; // 10 percent

        public bool panOnScreenEdge = true;
        /// <summary>
        /// Edge band in percent of the screen on each side, so 10 means the outer 0.1 of width or
        /// height.
        /// </summary>
        public float screenEdgeSize = 10; // 10 percent
        public float screenEdgeSensitivity = 10;

        public bool panOnWASD = true;

        public bool panOnArrows = true;

        public float panKeySensitivity = 10;

        public bool zoomOnMouseWheel = true;
        public float mouseWheelSensitity = 10;

        public float cameraSmoothing = 0.15f;


        /////////////////////////////////////////////////
        // lazy zoom and animated background area

        public float bgFovToOrthoRatio = 1;
        /// <summary>
        /// The background camera's local z is set to zoom times this ratio.
        /// </summary>
        public float bgZToOrthoRatio = 1;

        public Camera targetCamera;

        public Camera bgPerspectiveCamera;

        public Transform objectToTrack;

        public bool instantTracking;

        public bool instantZooming;

        /// <summary>
        /// When true, tracking saves the free view on start and restores it on stop.
        /// </summary>
        public bool objectTrackingStack;

        /// <summary>
        /// A positive value forces this zoom while tracking; 0 or less leaves wheel zoom active.
        /// </summary>
        public float objectTrackingFixedZoom;


        /////////////////////////////////////////////////
        // debug

        public KeyCode pixelPerfectHotkey = KeyCode.P;


        ////////////////////////////////////////////////////////////////////////
        // References
        ////////////////////////////////////////////////////////////////////////

        public SceneCharacteristics sceneCharacteristics;


        ////////////////////////////////////////////////////////////////////////
        // States
        ////////////////////////////////////////////////////////////////////////

        public Vector3 targetPosition;

        /// <summary>
        /// Orthographic size the camera moves toward; wheel zoom keeps it within zoomMin..zoomMax.
        /// </summary>
        public float targetZoom;


        /////////////////////////////////////////////////
        // misc

        private Vector2 lastMouseScreenPos = Vector2.zero;

        /// <summary>
        /// Tracking state from the previous Update, used to spot the frames where tracking starts
        /// and stops.
        /// </summary>
        private bool lastObjectToTrackNotNull;

        private Vector3 storedTargetPosition;

        private float storedTargetZoom;


        ////////////////////////////////////////////////////////////////////////
        // Methods
        ////////////////////////////////////////////////////////////////////////

        public void ReadGlobalSettings()
        {
            panKeySensitivity = Settings.PanKeySensitivity;
            cameraSmoothing = Settings.CameraSmoothing;
        }

        private void Start()
        {
            // z is copied too, so moving toward the target leaves depth unchanged.
            Vector3 p = transform.position;
            targetPosition.x = p.x;
            targetPosition.y = p.y;
            targetPosition.z = p.z;
            targetZoom = targetCamera.orthographicSize;

            ReadGlobalSettings();
        }

        public void SetObjectToTrack(Transform obj, bool forceUpdate)
        {
            objectToTrack = obj;
            if (forceUpdate)
            {
                // Running Update now makes the target follow the new object this frame. With
                // instant tracking, the camera also jumps there at once.
                Update();

                if (objectToTrack != null && instantTracking)
                {
                    Vector3 pos = transform.position;
                    pos.x = targetPosition.x;
                    pos.y = targetPosition.y;
                    transform.position = pos;
                }
            }
        }

        private void Update()
        {
            // Mouse position as a fraction of the screen, so x 960 on a 1920 width gives 0.5.
            // Positions outside the window fall below 0 or above 1.
            Vector2 curMousePos = new Vector2(Input.mousePosition.x / Screen.width,
                                                Input.mousePosition.y / Screen.height);
            Vector2 d = curMousePos - lastMouseScreenPos;

            if (objectToTrack != null)
            {
                // The view is stored only on the first tracking frame.
                if (objectTrackingStack && !lastObjectToTrackNotNull)
                {
                    storedTargetPosition = targetPosition;
                    storedTargetZoom = targetZoom;
                }
                targetPosition.x = objectToTrack.position.x;
                targetPosition.y = objectToTrack.position.y;
            }
            else
            {
                if (objectTrackingStack && lastObjectToTrackNotNull)
                {
                    targetPosition = storedTargetPosition;
                    targetZoom = storedTargetZoom;
                }

                if (panOnMouseDrag && Input.GetMouseButton(2))
                {
                    // Mouse delta in screen fractions times visible height (2 x size) plus the
                    // overdrive, with x also scaled by aspect. Size 5 and overdrive 10 give 11, so
                    // a quarter-screen drag moves 2.75 units. Subtracting makes the content follow
                    // the cursor.
                    float scaleX = (targetCamera.orthographicSize * 2) * (1 + (mouseDragOverdrive * 0.01f));
                    targetPosition.x -= d.x * scaleX * targetCamera.aspect;
                    targetPosition.y -= d.y * scaleX;
                }

                if (panOnScreenEdge)
                {
                    // Unscaled time keeps panning working while the game is paused or slowed.
                    float scaleSpeed = screenEdgeSensitivity * Time.unscaledDeltaTime * targetCamera.orthographicSize;
                    if (curMousePos.y < screenEdgeSize * 0.01f)
                    {
                        targetPosition.y -= scaleSpeed;
                    }
                    if (curMousePos.x < screenEdgeSize * 0.01f)
                    {
                        targetPosition.x -= scaleSpeed;
                    }
                    if (curMousePos.y > (1 - screenEdgeSize * 0.01f))
                    {
                        targetPosition.y += scaleSpeed;
                    }
                    if (curMousePos.x > 1 - (screenEdgeSize * 0.01f))
                    {
                        targetPosition.x += scaleSpeed;
                    }
                }

                if (panOnWASD)
                {
                    float scaleSpeed = panKeySensitivity * Time.unscaledDeltaTime * targetCamera.orthographicSize;

                    if (Input.GetKey(KeyCode.W)) // up
                    {
                        targetPosition.y += scaleSpeed;
                    }
                    if (Input.GetKey(KeyCode.A)) // left
                    {
                        targetPosition.x -= scaleSpeed;
                    }
                    if (Input.GetKey(KeyCode.S)) // down
                    {
                        targetPosition.y -= scaleSpeed;
                    }
                    if (Input.GetKey(KeyCode.D)) // right
                    {
                        targetPosition.x += scaleSpeed;
                    }
                }

                if (panOnArrows)
                {
                    float scaleSpeed = panKeySensitivity * Time.unscaledDeltaTime * targetCamera.orthographicSize;

                    if (Input.GetKey(KeyCode.UpArrow))
                    {
                        targetPosition.y += scaleSpeed;
                    }
                    if (Input.GetKey(KeyCode.LeftArrow))
                    {
                        targetPosition.x -= scaleSpeed;
                    }
                    if (Input.GetKey(KeyCode.DownArrow))
                    {
                        targetPosition.y -= scaleSpeed;
                    }
                    if (Input.GetKey(KeyCode.RightArrow))
                    {
                        targetPosition.x += scaleSpeed;
                    }
                }
            }

            if (sceneCharacteristics != null)
            {
                // Clamped after all panning and tracking, so the target centre never goes past the
                // scene bounds.
                targetPosition = LimitViewArea(targetPosition);
            }

            if (objectToTrack != null && objectTrackingFixedZoom > 0)
            {
                targetZoom = objectTrackingFixedZoom;
            }
            else if (zoomOnMouseWheel)
            {
                // Scroll 1, sensitivity 10 and size 5 cut the target by 0.5, so scrolling up zooms
                // in. A fixed tracking zoom skips this clamp.
                float scaleSpeed = Input.mouseScrollDelta.y * mouseWheelSensitity * targetCamera.orthographicSize * 0.01f;
                targetZoom = Mathf.Clamp(targetZoom - scaleSpeed, zoomMin, zoomMax);
            }

            if (Input.GetKeyUp(pixelPerfectHotkey))
            {
                float ppu = 100;
                // Sets one world unit to 100 pixels: a 1080-pixel screen gives size 5.4. The
                // position is floored to the 0.01 grid. This happens on key release.
                targetZoom = Screen.height / ppu / 2;
                float ppuSize = (1 / ppu);
                targetPosition.x = Mathf.Floor(targetPosition.x / ppuSize) * ppuSize;
                targetPosition.y = Mathf.Floor(targetPosition.y / ppuSize) * ppuSize;
            }

            lastMouseScreenPos = curMousePos;
            lastObjectToTrackNotNull = objectToTrack != null;
        }

        /// <summary>
        /// Called from CameraControllerCamera after the camera renders, so the movement shows in
        /// the next rendered frame.
        /// </summary>
        public void OnPostRender()
        {
            if (objectToTrack != null && instantTracking)
            {
                Vector3 pos = transform.position;
                pos.x = targetPosition.x;
                pos.y = targetPosition.y;
                SetCameraPanAndZoom(pos, targetZoom);
            }
            else if (!instantZooming)
            {
                // The lerp factor is dt divided by smoothing: 0.15 at 60 fps gives about 0.11 per
                // frame. The clamp keeps the divisor away from zero, and Lerp caps the factor at
                // 1, so long frames snap.
                float cs = Mathf.Clamp(cameraSmoothing, 0.001f, 0.999f);

                SetCameraPanAndZoom(Vector3.Lerp(transform.position, targetPosition, Time.unscaledDeltaTime / cs),
                                    Mathf.Lerp(targetCamera.orthographicSize, targetZoom, Time.unscaledDeltaTime / cs));
            }
            else
            {
                SetCameraPanAndZoom(targetPosition, targetZoom);
            }
        }

        public void SetTargetPosition(Vector3 newPos, bool noSmoothing)
        {
            targetPosition.x = newPos.x;
            targetPosition.y = newPos.y;

            if (noSmoothing)
            {
                // Places the camera at newPos including its z, while the target keeps its old z.
                transform.position = newPos;
            }
        }

        public void SetTargetZoom(float newOrthoSize, bool noSmoothing)
        {
            targetZoom = newOrthoSize;
            if (noSmoothing)
            {
                targetCamera.orthographicSize = newOrthoSize;
            }
        }

        private void SetCameraPanAndZoom(Vector3 pan, float zoom)
        {
            transform.position = pan;
            targetCamera.orthographicSize = zoom;

            if (bgPerspectiveCamera != null)
            {
                Vector3 p = bgPerspectiveCamera.transform.localPosition;
                // For example, zoom 5 at ratio 1 puts the background camera at local z 5.
                p.z = zoom * bgZToOrthoRatio;
                bgPerspectiveCamera.transform.localPosition = p;
            }
        }

        private Vector3 LimitViewArea(Vector3 camPos)
        {
            if (sceneCharacteristics == null)
            {
                return camPos;
            }

            float w = sceneCharacteristics.width;
            float h = sceneCharacteristics.height;

            // The scene is centred on the origin, so width 40 allows x in -20..20. Only the camera
            // centre is clamped, so the view edges can extend past the scene.
            return new Vector3(Mathf.Clamp(camPos.x, -0.5f * w, 0.5f * w), Mathf.Clamp(camPos.y, -0.5f * h, 0.5f * h), camPos.z);
        }
    }
}
