/*
 * Offers the mouse actions this object supports for a group of actors and carries out the chosen
 * one. The only action built here is "select", which adds this object to the selection.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SOLRETOR
{

    public class MouseAction
    {
        public IList<GameObject> actors;
        public string cursorIcon;
        public string fsmEvent;
        public string tooltip;
    }

    /* Should be attached to entities that can interact with instigators (actors) that right-click them.
	 */
    public class MouseInteractable : MonoBehaviour
    {

        public int priority;

        private readonly IList<MouseAction> cachedActions = new List<MouseAction>();

        /* Returns a single select action.
         */
        public IList<MouseAction> ListActions(IList<GameObject> actors)
        {
            // Each call returns the same list object, so a caller's earlier result is cleared and
            // refilled.
            cachedActions.Clear();
            cachedActions.Add(new MouseAction {actors = actors, cursorIcon = "select", fsmEvent = "select", tooltip = "select"});
            return cachedActions;
        }

        public bool DoAction(IList<GameObject> actors, MouseAction action)
        {

            // Actions are matched only by their event string; the actors argument is not used.
            if (action.fsmEvent == "select")
            {
                SelectionManager.AddToSelection(gameObject);
                return true;
            }
            return false;
        }

    }

}
