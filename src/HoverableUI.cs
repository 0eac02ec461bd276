/*
 * Connects Unity EventSystem pointer events to the hover message interface. Entering or leaving
 * sets hover, calls OnHoverEnter/OnHoverExit on every IHoverMessageHandlers component of the same
 * GameObject, and records or clears the globally hovered UI object.
 */
using UnityEngine;
using UnityEngine.Events;
using SOLRETOR.PlaymakerAction;
using UnityEngine.EventSystems;

namespace SOLRETOR
{
    public class HoverableUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public bool hover;

        public string hoverText;

        public void OnPointerEnter(PointerEventData eventData)
        {
            hover = true;

            ExecuteEvents.Execute<IHoverMessageHandlers>(gameObject, null, delegate (IHoverMessageHandlers x, BaseEventData y) { x.OnHoverEnter(); });

            UIHoverManager.hoveredUiGameObject = this.gameObject;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            hover = false;

            ExecuteEvents.Execute<IHoverMessageHandlers>(gameObject, null, delegate (IHoverMessageHandlers x, BaseEventData y) { x.OnHoverExit(); });

            // This clears the shared field without checking that it still points to this object.
            UIHoverManager.hoveredUiGameObject = null;
        }

        public virtual void UpdateHoverText()
        {
        }
    }
}
