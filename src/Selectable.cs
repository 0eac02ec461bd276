/*
 * Tracks two selection flags on an object. The selected flag follows the EventSystem's select and
 * deselect callbacks, while aboutToBeSelected is set and cleared by other code through the mark
 * methods and is also cleared when selection actually happens.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace SOLRETOR
{
    public class Selectable : MonoBehaviour, ISelectHandler, IDeselectHandler
    {
        public bool aboutToBeSelected;
        public bool selected;

        #region UnityEventSystems

        public void OnSelect(BaseEventData e)
        {
            aboutToBeSelected = false;
            selected = true;
        }

        public void OnDeselect(BaseEventData e)
        {
            selected = false;
        }

        #endregion
        
        void Start()
        {
            aboutToBeSelected = false;
            selected = false;
        }

        public void OnMarkAboutToBeSelected()
        {
            aboutToBeSelected = true;
        }

        public void OnUnmarkAboutToBeSelected()
        {
            aboutToBeSelected = false;
        }
    }
}
