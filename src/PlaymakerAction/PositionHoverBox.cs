/*
 * Places a hover box next to the mouse cursor, sizes it to its content, and flips it to the other
 * side of the cursor when it would run past the right or bottom screen edge. DoIt first toggles
 * the content's LayoutElement to match the optional attack box. It then rebuilds the content
 * layout so the content rect is current, copies that size onto the box, and sets the pivot and
 * position.
 */
using UnityEngine;
using UnityEngine.UI;
using HutongGames.PlayMaker;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("...")]
    public class PositionHoverBox : FsmStateAction
    {
        [Tooltip("Position, pivot and size of this RectTransform will be driven")]
        [RequiredField]
        [ObjectType(typeof(RectTransform))]
        public FsmObject hoverBox;

        [Tooltip("Size for hoverBox is taken from here. It is Layout element, because LayoutConstraints are turned on or off based whether attackHover is shown or not")]
        [RequiredField]
        [ObjectType(typeof(LayoutElement))]
        public FsmObject hoverContent;

        [Tooltip("HoverBox offset relative to cursor when there's no overflow over right or bottom screen edge")]
        public FsmVector2 hoverOffset;

        [Tooltip("Optional. If attackHoverBox.activeSelf is set then LayoutElement constraints are turned on in hoverContent. Constraining minWidth helps when attackHoverBox is shown and xOverflow is set too")]
        [ObjectType(typeof(RectTransform))]
        public FsmObject attackHoverBox;

        public bool everyFrame;

        RectTransform boxRt;
        RectTransform contentRt;
        LayoutElement contentLayoutElement;
        RectTransform attackBoxRt;

        public override void OnEnter()
        {
            boxRt = hoverBox.Value as RectTransform;

            // The content RectTransform is the one the LayoutElement sits on, and the
            // LayoutElement is fetched again from it for toggling.
            contentRt = (hoverContent.Value as LayoutElement).transform as RectTransform;
            contentLayoutElement = contentRt.GetComponent<LayoutElement>();

            attackBoxRt = attackHoverBox.Value as RectTransform;

            DoIt();

            if (!everyFrame)
            {
                Finish();
                return;
            }
        }

        public override void OnUpdate()
        {
            DoIt();
        }

        void DoIt()
        {
            if (attackBoxRt != null)
            {
                bool hoverForAttackActive = attackBoxRt.gameObject.activeSelf;
                // Constraints from the LayoutElement apply only while the attack box is active.
                if (contentLayoutElement.enabled != hoverForAttackActive)
                {
                    contentLayoutElement.enabled = hoverForAttackActive;
                }
            }

            Vector3 mousePos = Input.mousePosition;
            Vector3 offset = hoverOffset.Value;

            // The overflow test uses the box size from before this call's resize further down.
            // Example: screen width 1920, mouse x 1800, offset 20 and width 200 give 2020, which
            // counts as overflow.
            float maxScreenWidthOffset = mousePos.x + offset.x + boxRt.sizeDelta.x;
            bool xOverflow = maxScreenWidthOffset >= Screen.width;

            float maxScreenHeightOffset = mousePos.y - offset.y - boxRt.sizeDelta.y;
            // Mouse y counts up from the bottom of the screen and the box normally hangs below the
            // cursor. A result at or under 0 therefore means the box would pass the bottom edge.
            bool yOverflow = maxScreenHeightOffset <= 0;

            //Place off cursor when overflow otherwise
            offset.x = xOverflow ? 0 : offset.x;
            offset.y = yOverflow ? 0 : offset.y;

            LayoutRebuilder.ForceRebuildLayoutImmediate(contentRt);
            boxRt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, contentRt.rect.width);
            boxRt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, contentRt.rect.height);
            // The normal pivot is top-left, so the box extends right and down. On overflow the
            // pivot moves to the right or bottom edge, and the box extends left or up from the
            // cursor with that offset zeroed.
            boxRt.pivot = new Vector2(xOverflow ? 1 : 0, yOverflow ? 0 : 1);
            // Subtracting half the screen size turns screen pixels into an offset from the screen
            // centre. The halves use integer division.
            boxRt.localPosition = new Vector3(
                mousePos.x + offset.x - Screen.width / 2,
                mousePos.y - offset.y - Screen.height / 2,
                boxRt.localPosition.z);
        }
    }
}
