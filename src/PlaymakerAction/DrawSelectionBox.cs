/*
 * Draws a rectangle between two screen points. On enter it takes the selection box RectTransform
 * from CreateIfNeeded.Do with the UISkin template, then moves and resizes it on enter and on every
 * update. On exit it removes it via DestroyIfPresent, which matches the template's tag.
 */
namespace SOLRETOR.PlaymakerAction
{
    using UnityEngine;
    using HutongGames.PlayMaker;
    using SOLRETOR.UI;
    using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

    [ActionCategory("SOLRETOR")]
    [Tooltip("...")]
    public class DrawSelectionBox : FsmStateAction
    {
        public FsmVector2 startScreenPos;
        public FsmVector2 endScreenPos;

        public FsmColor color = new FsmColor() { Value = new Color(1f, 1f, 1f, 0.5f), UseVariable = false };

        RectTransform selectionBox;

        public override void OnEnter()
        {
            selectionBox = CreateIfNeeded.Do(UISkin.Instance.selectionBox);

            UpdatePosition();
        }

        public override void OnExit()
        {
            // Every object with the template's tag is destroyed, not only the box created on
            // enter.
            DestroyIfPresent.Do(UISkin.Instance.selectionBox);
        }
        
        public override void OnUpdate()
        {
            UpdatePosition();
        }

        void UpdatePosition()
        {
            Vector2 pos = startScreenPos.Value;
            // The corners are normalized so pos becomes the lower-left corner and size is
            // positive. With start (300,200) and end (100,250), size is (-200,50). The x size is
            // flipped to 200 and pos.x becomes 100, giving a box at (100,200) of size 200 by 50.
            Vector2 size = endScreenPos.Value - startScreenPos.Value;
            if (size.x < 0f)
            {
                size.x = -size.x;
                pos.x = endScreenPos.Value.x;
            }
            if (size.y < 0f)
            {
                size.y = -size.y;
                pos.y = endScreenPos.Value.y;
            }

            // Screen coordinates start at the bottom-left, so half the screen size is subtracted
            // to make the position relative to the centre. Integer division applies, so a width of
            // 1921 uses 960.
            selectionBox.localPosition = pos - new Vector2(Screen.width / 2, Screen.height / 2);
            selectionBox.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
            selectionBox.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,   size.y);
        }
    }
}
