/*
 * Writes the current mouse screen position into 2D and 3D FSM variables. It can shift the position
 * so the screen centre is zero and can divide it by the screen size. OnEnter runs it once, and
 * OnUpdate repeats it while everyFrame is set.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("Show how much fuel is consumed when player clicks to move to that location.")]
	public class GetMouseXY : FsmStateAction
	{
        [UIHint(UIHint.Variable)]
        public FsmVector2 storeResult2D;

        [UIHint(UIHint.Variable)]
        public FsmVector3 storeResult3D;

        public bool centerIsZero;
        public bool normalize;
        public bool everyFrame;

        public override void Reset()
		{
			storeResult2D = null;
			storeResult3D = null;
			normalize = false;
            everyFrame = true;
        }

		public override void OnEnter()
		{
			DoIt();
			
			if (!everyFrame)
			{
				Finish();
			}
		}

		public override void OnUpdate()
		{
			if (everyFrame)
            {
				DoIt();
            }
		}

		void DoIt()
		{
            var mousePos = Input.mousePosition;
            // Centring happens before normalising. On a 1920×1080 screen, a cursor at (1440,270)
            // becomes (480,-270) and then (0.25,-0.25); without centring it would be (0.75,0.25).
            // Half sizes use integer division, so odd sizes round down.
            if (centerIsZero)
            {
                mousePos.x -= Screen.width/2;
                mousePos.y -= Screen.height/2;
            }
            if (normalize)
            {
                mousePos.x /= Screen.width;
                mousePos.y /= Screen.height;
            }
            storeResult2D.Value = mousePos;
            storeResult3D.Value = mousePos;
        }
	}
}
