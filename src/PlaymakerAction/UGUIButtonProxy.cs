/*
 * Forwards a UI Button's clicks to the FSM. On entry it optionally activates the button and
 * subscribes OnClick. On exit it optionally deactivates the button and removes that same listener,
 * so clicks raise onClickEvent only while the state is active. The action never calls Finish.
 */
using UnityEngine;
using UnityEngine.UI;
using HutongGames.PlayMaker;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("...")]
	public class UGUIButtonProxy : FsmStateAction
	{
		[RequiredField]
		[ObjectType(typeof(Button))]
		public FsmObject button;
		public FsmBool enableOnEnter;
		public FsmBool disableOnExit;
		public FsmEvent onClickEvent;

		public override void Reset()
		{
			button = null;
			enableOnEnter = null;
			disableOnExit = null;
			onClickEvent = null;
		}

		/// <summary>
		/// Yields null when the FsmObject is unset or holds something other than a Button, and both
		/// OnEnter and OnExit then return early.
		/// </summary>
		Button btn { get { return button == null ? null : button.Value as Button; } }

		public override void OnEnter()
		{
			if ( btn == null )
			{
				return;
			}

			if ( enableOnEnter.Value )
			{
				btn.gameObject.SetActive(true);
			}
			btn.onClick.AddListener(OnClick);
		}

		public override void OnExit()
		{
			if ( btn == null )
			{
				return;
			}

			if ( disableOnExit.Value )
			{
				btn.gameObject.SetActive(false);
			}
			btn.onClick.RemoveListener(OnClick);
		}

		void OnClick()
		{
			Fsm.Event(onClickEvent);
		}
	}
}
