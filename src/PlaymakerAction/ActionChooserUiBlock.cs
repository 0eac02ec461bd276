/*
 * Two PlayMaker actions. The first raycasts the mouse against the UI canvas and, on a hit, marks
 * the command as chosen and stores a UI cursor, so that later chooser actions treat the click as
 * taken. The second turns a GameObject on or off depending on whether a float is non-zero. Both
 * run once on enter and can repeat every frame.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using Cursor = SOLRETOR.UI.UISkin.Cursor;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    /// <summary>
    /// Use it before any ...ActionChooserItem actions to prevent UI clickthrough
    /// </summary>
    [ActionCategory("SOLRETOR")]
    [Tooltip("Use it before any ...ActionChooserItem actions to prevent UI clickthrough")]
    public class ActionChooserUiBlock : FsmStateAction
    {
        [UIHint(UIHint.Variable)]
        [ObjectType(typeof(Cursor))]
        public FsmEnum storeCursor;

        [UIHint(UIHint.Variable)]
        public FsmBool syncCmdChosen;

        public Cursor uiCursor;
        public FsmVector2 mouseScreenPos;
        public bool everyFrame;

        public override void OnEnter()
        {
            DoIt();

            if (!everyFrame)
                Finish();
        }

        public override void OnUpdate()
        {
            if (everyFrame)
                DoIt();
        }

        void DoIt()
        {
            // Once syncCmdChosen is true, this action changes nothing. An unset (None) variable
            // never blocks it.
            if (!syncCmdChosen.IsNone && syncCmdChosen.Value)
                return;

            var isOverUi = CheckIsOverUI(Input.mousePosition);
            if (isOverUi)
            {
                // A UI hit claims the command and sets the UI cursor, so later chooser actions in
                // the state see the choice already made.
                syncCmdChosen.Value = true;
                storeCursor.Value = uiCursor;
            }
        }

        /// <summary>
        /// Finds the object tagged "Canvas root", raycasts its GraphicRaycaster at the given
        /// position and returns true when any UI graphic is hit. If no such object exists, it
        /// returns false.
        /// </summary>
        public static bool CheckIsOverUI(Vector2 mousePos)
        {
            var canvas = GameObject.FindGameObjectWithTag("Canvas root");
            if (!canvas)
                return false;

            var raycaster = canvas.GetComponent<GraphicRaycaster>();
            var pointerData = new PointerEventData(null) { position = mousePos };
            
            // One static result list is shared by all calls. It is created on first use and
            // cleared on later calls, so repeated raycasts do not allocate a new list.
            if (uiRaycastResults == null)
                uiRaycastResults = new List<RaycastResult>();
            else
                uiRaycastResults.Clear();

            raycaster.Raycast(pointerData, uiRaycastResults);
            return uiRaycastResults.Count > 0;
        }
        private static List<RaycastResult> uiRaycastResults;
    }

    /// <summary>
    /// Activates/deactivates a Game Object based on a float value
    /// </summary>
    [ActionCategory("SOLRETOR")]
    [Tooltip("Activates/deactivates a Game Object based on a float value")]
    public class ActivateGameObjectIfValue : FsmStateAction
    {
        [RequiredField]
        [Tooltip("The GameObject to activate/deactivate.")]
        public FsmOwnerDefault gameObject;

        [RequiredField]
        [Tooltip("If this float is not 0, then gameObject is activated")]
        public FsmFloat floatToCheck;

        [Tooltip("Repeat this action every frame. Useful if Activate changes over time.")]
        public bool everyFrame;

        /// <summary>
        /// Restores the inspector fields to empty defaults when the action is added or reset in the
        /// editor.
        /// </summary>
        public override void Reset()
        {
            gameObject = null;
            floatToCheck = null;
            everyFrame = false;
        }

        public override void OnEnter()
        {
            DoActivateGameObject();

            if (!everyFrame)
                Finish();
        }

        /// <summary>
        /// Runs only while the action is still active, which happens only when everyFrame is set,
        /// because OnEnter finishes it otherwise.
        /// </summary>
        public override void OnUpdate()
        {
            DoActivateGameObject();
        }

        void DoActivateGameObject()
        {
            // A missing target is skipped without error.
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go == null)
                return;

            // Any non-zero value activates, including negatives or tiny values such as 0.001. Only
            // exactly 0 deactivates.
            var active = floatToCheck.Value != 0;
            go.SetActive(active);
        }
    }
}
