/*
 * Waits for the chosen mouse button either to be released or to be dragged far enough from where
 * it went down, then fires the matching event and finishes. Progress across frames is held in
 * buttonIsDown and buttonDownPos, and OnEnter clears the flag.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("...")]
	public class GetMouseButtonUpOrDragStart : FsmStateAction
    {
		public MouseButton mouseButton;

        [Tooltip("How many pixels mouse must be moved for drag to start")]
        public float dragStartDistance = 3;

        [Tooltip("Screen position when mouse button was pressed down")]
        [UIHint(UIHint.Variable)]
        public FsmVector2 storeDragStartPos;

        public FsmEvent dragStartEvent;
        public FsmEvent mouseButtonUpEvent;

        public bool noUiClickthrough;

        private bool buttonIsDown;
        private Vector2 buttonDownPos;

        public override void Reset()
		{
			mouseButton = MouseButton.Left;
            dragStartDistance = 3f;
            storeDragStartPos = null;
            dragStartEvent = null;
            mouseButtonUpEvent = null;
        }

        public override void OnEnter()
        {
            // Clearing the flag means a press that began before the state was entered cannot start
            // a drag; only a fresh press can.
            buttonIsDown = false;
        }

		public override void OnUpdate()
		{
            // While the pointer is over the blocking UI, the whole frame is skipped, so no press,
            // release or drag is seen there.
            if (noUiClickthrough && MouseIsOverUi())
            {
                return;
            }

            if (Input.GetMouseButtonDown((int)mouseButton))
            {
                buttonIsDown = true;
                buttonDownPos = Input.mousePosition;
            }

            // The release branch runs only when a release event is assigned. It clears
            // buttonIsDown, so the drag test below cannot also fire in the same frame.
            if (mouseButtonUpEvent != null && Input.GetMouseButtonUp((int)mouseButton))
            {
                buttonIsDown = false;
                Fsm.Event(mouseButtonUpEvent);
                Finish();
            }

            if (buttonIsDown)
            {
                var currentPos = (Vector2)Input.mousePosition;
                var distance = Vector2.Distance(currentPos, buttonDownPos);
                // Distance is in screen pixels. With the default of 3, a press at (100,100) with
                // the cursor at (102,102) gives about 2.83 and keeps waiting, while (103,100)
                // reaches 3 and starts the drag.
                if (distance >= dragStartDistance)
                {
                    storeDragStartPos.Value = buttonDownPos;
                    Fsm.Event(dragStartEvent);
                    Finish();
                }
            }
        }

        private static bool MouseIsOverUi()
        {
            return ActionChooserUiBlock.CheckIsOverUI(Input.mousePosition);
        }
	}
}
