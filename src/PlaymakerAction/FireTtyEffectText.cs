/*
 * Starts a TtyEffectText on the target with the configured text, color, lifetime and animation
 * flag when the state is entered. With everyFrame off, the action finishes at once, so the update
 * loop never runs and finisedEvent is never fired. With everyFrame on, each frame pushes the
 * current text and color into the component. Once the component reports IsDone, it fires
 * finisedEvent and finishes. The component found on entry is cached and reused by the update and
 * exit handlers.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("...")]
	public class FireTtyEffectText : FsmStateAction
	{
		//--------------------------------------------------------------

		[RequiredField]
		[CheckForComponent(typeof(TtyEffectText))]
		public FsmOwnerDefault gameObject;

		public FsmString text;

		public FsmColor color = new FsmColor() { Value = Color.white };

		[Tooltip("If set then the text is animated at the speed defined in GlobalVisualSettings")]
		public FsmBool animate = new FsmBool() { Value = true };

		[Tooltip("Seconds to show the text (including animation time). Set to <0 for text that should not dissapear")]
		public FsmFloat timeToLive = new FsmFloat() { Value = -1.0f };

		[Tooltip("Check this for time to live in realtime instead of game time")]
		public FsmBool timeToLiveIsRealtime;

		[Tooltip("Tich this to clear text when it's done (leaving this state)")]
		public FsmBool clearOnExit;

		[Tooltip("Fired when time to live is over. Works ONLY when everyFrame is ticked")]
		public FsmEvent finisedEvent;

		[Tooltip("Tick this if text and color are continuously changed")]
		public bool everyFrame;

		//--------------------------------------------------------------
		TtyEffectText comp;
		//--------------------------------------------------------------
		public override void OnEnter()
		{
			// The component is looked up once here; OnUpdate and OnExit rely on this cached
			// reference.
			comp = Fsm.GetOwnerDefaultTarget(gameObject).GetComponent<TtyEffectText>();

			comp.FireAndForget(text.Value, color.Value, timeToLive.Value, timeToLiveIsRealtime.Value, animate.Value);

			if (!everyFrame)
				Finish();
		}
		//--------------------------------------------------------------
		public override void OnExit()
		{
			// comp is still null if OnEnter never ran. Unity's overloaded comparison also treats a
			// destroyed component as null.
			if (clearOnExit.Value && comp != null)
				comp.text = string.Empty;
		}
		//--------------------------------------------------------------
		public override void OnUpdate()
		{
			if (comp != null)
			{
				if (everyFrame)
				{
					// Literal backslash-n pairs typed into the FSM string become real line breaks;
					// this happens only on this per-frame path.
					comp.text = text.Value.Replace ("\\n", "\n");
					comp.color = color.Value;
				}

				// IsDone is polled only while the action runs, which requires everyFrame.
				if (comp.IsDone)
				{
					Fsm.Event(finisedEvent);
					Finish();
				}
			}
			else
			{
				// Reached when the cached component was destroyed mid-animation; finishing stops
				// the per-frame access.
				Debug.LogWarning("TtyEffectText lost while it was animating. Finishing now. Is it a bug or is it harmless?");
				Finish();
			}
		}
		//--------------------------------------------------------------
	}
}
