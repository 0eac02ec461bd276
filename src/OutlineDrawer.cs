/*
 * Draws an outline of the spriteSource sprite with its own SpriteRenderer and a material built
 * from an outline shader, in edit mode as well as in play mode. Each Update copies the source
 * sprite, then sets the outline spread from the chosen scene camera's zoom and the sprite's size,
 * and passes the renderer's colour to the material. SetColor re-runs Update so a colour change
 * applies at once.
 */
using UnityEngine;

namespace SOLRETOR
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(SpriteRenderer))]
    public class OutlineDrawer : MonoBehaviourExtended
    {
        public SpriteRenderer spriteSource;

        public SceneCamera cam = SceneCamera.Starmap;

        [Tooltip("Camera zoom depends on window height. Ticking this takes that into account and adjusts spread accordingly")]
        public bool adjustToScreenResolution = true;

        private Material material;

        private const string SHADER_NAME = "2DxFX/Standard/Outline Only";

        private SpriteRenderer SpriteRenderer
        {
            get
            {
                return this.GetCachedComponent<SpriteRenderer>(true);
            }
        }

        /// <summary>
        /// Awake hides the renderer, but OnEnable runs next when the component is enabled and shows
        /// it again, so the renderer stays hidden only while the component is disabled.
        /// </summary>
        void Awake()
        {
            SpriteRenderer.enabled = false;
            Update();
        }

        public void SetColor(Color color)
        {
            SpriteRenderer.color = color;
            Update();
        }

        void Update()
        {
            if (material == null)
            {
                material = new Material(Shader.Find(SHADER_NAME));
            }

            if (SpriteRenderer.sharedMaterial != material)
            {
                SpriteRenderer.sharedMaterial = material;
            }

            UpdateSprite(SpriteRenderer);

            var gvs = GlobalVisualSettings.Instance;

            var minSpread = (gvs != null) ? gvs.outlineMinSpread : 1.0f;
            var maxSpread = (gvs != null) ? gvs.outlineMaxSpread : 10.0f;

            var spread = 1.0f;

            var camera = PerFrameCache.FindSceneCamera(cam);
            if (camera != null)
            {
                var cameraController = TransformUtil.FindUpwards<CameraController>(camera.transform);
                if (cameraController != null)
                {
                    // This is the zoom fraction between the controller's limits. An
                    // orthographicSize of 15 with zoomMin 10 and zoomMax 20 gives 0.5, and with
                    // the default spreads of 1 and 10 the spread becomes 5.5. At a screen height
                    // of 1000, the resolution adjustment halves it to 2.75.
                    var camZoomLevel = (camera.orthographicSize - cameraController.zoomMin) / (cameraController.zoomMax - cameraController.zoomMin);
                    spread = Mathf.Lerp(minSpread, maxSpread, camZoomLevel);

                    if (adjustToScreenResolution)
                    {
                        spread *= 500.0f / Screen.height;
                    }
                }
            }

            if (material != null)
            {
                var sprite = SpriteRenderer.sprite;
                if (sprite != null)
                {
                    var spreadAspect = 1.0f;

                    // For atlas-packed sprites, the spread is rescaled from the sprite's height to
                    // the atlas texture and divided by the atlas aspect ratio, which is also
                    // passed to the shader.
                    if (sprite.packed)
                    {
                        spread *= sprite.rect.height / sprite.texture.height;
                        spreadAspect = (float)sprite.texture.width / (float)sprite.texture.height;
                        spread = spread / spreadAspect;
                    }

                    spread = spread / sprite.rect.height;

                    var color = SpriteRenderer.color;

                    // Alpha goes to the material separately as _Alpha, and the colour itself is
                    // sent fully opaque.
                    material.SetFloat("_Alpha", color.a);
                    color.a = 1;
                    material.SetColor("_ColorX", color);

                    material.SetFloat("_OutLineSpread", spread);
                    material.SetFloat("_OutLineSpreadAspect", spreadAspect);
                }
            }
        }

        private void UpdateSprite(SpriteRenderer spriteRenderer)
        {
            // When the source is missing, disabled or inactive, the outline sprite is cleared, so
            // no outline is drawn.
            if (spriteSource != null && spriteSource.enabled && spriteSource.gameObject.activeInHierarchy)
            {
                spriteRenderer.sprite = spriteSource.sprite;
            }
            else
            {
                spriteRenderer.sprite = null;
            }
        }

        private void OnEnable()
        {
            SpriteRenderer.enabled = true;
        }

        private void OnDisable()
        {
            SpriteRenderer.enabled = false;
        }
    }
}
