/*
 * Picks the mouse cursor each frame from what lies under the pointer. Update casts a 2D ray from
 * the chosen scene camera through the mouse position, keeps the highest-priority CursorGraphics
 * among the hits and passes its type to SetCursor. When nothing qualifies it falls back to Main.
 * SetCursor maps each type to a normal texture, a pressed texture and a hotspot offset from
 * References, and its static overload picks the pressed texture while the left button is held.
 */
using System;
using UnityEngine;


namespace SOLRETOR
{
    public class CursorGraphicsManager : MonoBehaviour
    {
        /// <summary>
        /// Textures and hotspot offsets for each cursor type. Every type except CantDoIt has a
        /// pressed texture; CantDoIt uses its single texture in both states.
        /// </summary>
        [Serializable]
        public class References
        {
            public Texture2D main;
            public Texture2D mainDown;

            public Texture2D select;
            public Texture2D selectDown;

            public Texture2D selectEnemy;
            public Texture2D selectEnemyDown;

            public Texture2D move;
            public Texture2D moveDown;

            public Texture2D attack;
            public Texture2D attackDown;

            public Texture2D facing;
            public Texture2D facingDown;

            public Texture2D cantDoIt;

            public Vector2 mainOffset;
            public Vector2 selectOffset;
            public Vector2 selectEnemyOffset;
            public Vector2 moveOffset;
            public Vector2 attackOffset;
            public Vector2 facingOffset;
            public Vector2 cantDoItOffset;
        }


        public const float MAX_RAYCAST_DISTANCE = 1000.0f;

        public References references;

        public SceneCamera cam = SceneCamera.Starmap;
        /// <summary>
        /// ~0 sets every bit, so every layer is hit by default.
        /// </summary>
        public LayerMask layerMask = ~0;

        /// <summary>
        /// Reused hit buffer, so the raycast allocates nothing. Only the first 10 intersections of
        /// a frame are seen.
        /// </summary>
        private RaycastHit2D[] raycastHits = new RaycastHit2D[10];

        private void Start()
        {
            Cursor.SetCursor(this.references.main, this.references.mainOffset, CursorMode.Auto);
        }

        private void Update()
        {
            // Find all objects under mouse
            var c = PerFrameCache.FindSceneCamera(this.cam);
            CursorGraphics cursorGraphics = null;
            var ray = c.ScreenPointToRay(Input.mousePosition);
            // Returns how many hits were written into the buffer, never more than its length.
            var raycastHitsCount = Physics2D.GetRayIntersectionNonAlloc(ray, this.raycastHits, MAX_RAYCAST_DISTANCE, this.layerMask);

            // Find the CG with higgest priority
            for (var i = 0; i < raycastHitsCount; ++i)
            {
                var t = this.raycastHits[i].collider.transform;

                // Check LM mask
                if (((1 << t.gameObject.layer) & this.layerMask.value) == 0)
                    continue;

                // Check CG
                var cg = t.GetComponent<CursorGraphics>();
                if (cg != null)
                {
                    // Check priority
                    if (cursorGraphics == null || cg.priority > cursorGraphics.priority)
                    {
                        if (cg.cursor == CursorType.None)
                            continue;

                        cursorGraphics = cg;
                    }
                }
            }

            // No objects under cursor?
            if (cursorGraphics == null)
            {
                SetCursor(CursorType.Main);
                return;
            }

            // Set cursor
            SetCursor(cursorGraphics.cursor);
        }

        private void SetCursor(CursorType cursor)
        {
            // None leaves the current cursor as it is. Any type not listed resets to the system
            // cursor by passing null textures.
            switch (cursor)
            {
                case CursorType.None:
                    // Skip setting Cursor
                    break;

                case CursorType.Main:
                    SetCursor(this.references.main, this.references.mainDown, this.references.mainOffset);
                    break;

                case CursorType.Select:
                    SetCursor(this.references.select, this.references.selectDown, this.references.selectOffset);
                    break;

                case CursorType.SelectEnemy:
                    SetCursor(this.references.selectEnemy, this.references.selectEnemyDown, this.references.selectEnemyOffset);
                    break;

                case CursorType.Move:
                    SetCursor(this.references.move, this.references.moveDown, this.references.moveOffset);
                    break;

                case CursorType.Attack:
                    SetCursor(this.references.attack, this.references.attackDown, this.references.attackOffset);
                    break;

                case CursorType.Facing:
                    SetCursor(this.references.facing, this.references.facingDown, this.references.facingOffset);
                    break;

                case CursorType.CantDoIt:
                    SetCursor(this.references.cantDoIt, this.references.cantDoIt, this.references.cantDoItOffset);
                    break;

                default:
                    SetCursor(null, null, Vector2.zero);
                    break;
            }
        }

        private static void SetCursor(Texture2D texture, Texture2D downTexture, Vector2 offset)
        {
            // The pressed texture is used only when one is set. Because this runs every frame,
            // releasing the button restores the normal texture on the next frame.
            if (Input.GetMouseButton(0) && downTexture != null)
            {
                Cursor.SetCursor(downTexture, offset, CursorMode.Auto);
            }
            else
            {
                Cursor.SetCursor(texture, offset, CursorMode.Auto);
            }
        }
    }
}
