/*
 * Mirrors EventSystem selection of a UI element into a selected flag and forwards it to the
 * PlayMaker FSM on the object tagged "Selection manager", which Start finds once. Without that
 * object, only the flag changes.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace SOLRETOR
{
    public class SelectableUI : MonoBehaviour, ISelectHandler, IDeselectHandler
    {
        public bool selected;

        private PlayMakerFSM selectionManager;


        void Start()
        {
            var selMgrGO = GameObject.FindGameObjectWithTag("Selection manager");
            if (selMgrGO != null)
            {
                selectionManager = selMgrGO.GetComponent<PlayMakerFSM>();
            }
        }

        #region UnityEventSystems

        public void OnSelect(BaseEventData e)
        {
            if (selectionManager != null)
            {
                // The FSM variable is set before the event is sent, so the state that handles "on
                // ui select" can read which object was selected.
                selectionManager.FsmVariables.GetFsmGameObject("ui selected go").Value = gameObject;
                selectionManager.SendEvent("on ui select");
            }
            selected = true;
        }

        public void OnDeselect(BaseEventData e)
        {
            if (selectionManager != null)
            {
                selectionManager.SendEvent("on ui deselect");
            }
            selected = false;
        }

        #endregion
    }

}
