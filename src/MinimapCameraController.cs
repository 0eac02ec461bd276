/*
 * Configures a minimap camera. It holds references to the main camera controller, a UI area and a
 * background quad. It also holds options for aspect matching, cropping, showing the view
 * rectangle, filling the background quad and panning on click.
 */
using UnityEngine;

namespace SOLRETOR {
    public class MinimapCameraController : MonoBehaviour {
        [System.Serializable]
        public class References
        {
            public CameraController mainCameraController;
            public RectTransform uiArea;
            public Transform bgQuad;
        }
        public References references = new References();

        public enum AspectMatching
        {
            None,
            SetUiAreaWidth,
            SetUiAreaHeight
        }
        /// <summary>
        /// Enum fields without an initializer start at their first member, None; this holds here
        /// and for minimapCameraControl and bgQuadFilling.
        /// </summary>
        public AspectMatching aspectMatching;

        public enum CameraControl
        {
            None,
            Crop
        }
        public CameraControl minimapCameraControl;

        public enum ShowRect
        {
            None,
            Edges,
            Fill
        }
        public ShowRect showRect = ShowRect.Edges;
        /// <summary>
        /// Defaults to mid grey at half opacity.
        /// </summary>
        public Color showRectColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);

        public enum BgQuadFilling
        {
            None,
            UiArea,
            ViewArea
        }
        public BgQuadFilling bgQuadFilling;

        public enum PanOnClick
        {
            None,
            Instant,
            Smooth
        }
        public PanOnClick panOnClick = PanOnClick.Instant;

        public Material lineMaterial;

        /// <summary>
        /// These fields are private, so Unity does not serialize them or show them in the
        /// inspector.
        /// </summary>
        Rect lastUiArea;
        int lastScreenWidth;
        int lastScreenHeight;
    }
}
