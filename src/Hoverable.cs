/*
 * Base hover state for world objects. Hover enter/exit message handlers set two flags. hover means
 * a full hover, and hoverUnchecked means an unchecked hover, which is also set by a full hover.
 * The properties combine these flags with the global PlayMaker "is dragging" bool and a check for
 * the mouse being over UI. Subclasses override UpdateHoverText to fill hoverText.
 */
using HutongGames.PlayMaker;
using SOLRETOR.PlaymakerAction;
using UnityEngine;
using UnityEngine.Events;

namespace SOLRETOR
{
    public class Hoverable : MonoBehaviourExtended, IHoverMessageHandlers, IHoverUncheckedMessageHandlers
    {
        public bool hover;
        public bool hoverUnchecked;

        public string hoverText;

        /// <summary>
        /// True only while hovered, not dragging, and with the mouse not over UI.
        /// </summary>
        public bool dragAndUIAwareHover
        {
            get
            {
                return hover && 
                !FsmVariables.GlobalVariables.GetFsmBool("is dragging").Value &&
                !ActionChooserUiBlock.CheckIsOverUI(Input.mousePosition);
            }
        }

        /// <summary>
        /// Like dragAndUIAwareHover, but it ignores dragging.
        /// </summary>
        public bool UIAwareHover
        {
            get
            {
                return hover &&
                !ActionChooserUiBlock.CheckIsOverUI(Input.mousePosition);
            }
        }

        public bool dragAndUIAwareHoverUnchecked
        {
            get
            {
                return hoverUnchecked && 
                !FsmVariables.GlobalVariables.GetFsmBool("is dragging").Value &&
                !ActionChooserUiBlock.CheckIsOverUI(Input.mousePosition);
            }
        }

        public bool UIAwareHoverUnchecked
        {
            get
            {
                return hoverUnchecked &&
                !ActionChooserUiBlock.CheckIsOverUI(Input.mousePosition);
            }
        }

        public virtual void UpdateHoverText()
        {
        }

        /// <summary>
        /// A full hover implies an unchecked hover, so both flags are set. Leaving clears both.
        /// </summary>
        public virtual void OnHoverEnter()
        {
            hover = true;
            hoverUnchecked = true;
        }

        public virtual void OnHoverExit()
        {
            hover = false;
            hoverUnchecked = false;
        }

        public virtual void OnHoverUncheckedEnter()
        {
            hoverUnchecked = true;
        }

        public virtual void OnHoverUncheckedExit()
        {
            hoverUnchecked = false;
        }
    }
}
