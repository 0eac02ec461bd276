/*
 * Writes float, int and bool values to one Animator parameter name on the target object, once or
 * every frame, skipping any value left as None. When resetOnExit is set, OnEnter reads the
 * parameter's current values before writing and OnExit writes them back, so the change lasts only
 * while the state is active.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory ("SOLRETOR")]
	[Tooltip ("Calls Animator.SetInteger(id, value) and others")]
	public class SetAnimParam : FsmStateAction
	{
		public FsmOwnerDefault gameObject;
		public FsmString id;

		public FsmFloat floatValue;
		public FsmInt intValue;
		public FsmBool boolValue;
		public bool everyFrame;
		public bool resetOnExit;

		/// <summary>
		/// Hold the values read by StoreInitialState. They stay at 0, 0.0 and false if the target
		/// or Animator was missing on entry, and RestoreState then writes those defaults if the
		/// Animator is present on exit.
		/// </summary>
		private int storedInt = 0;
		private float storedFloat = 0.0f;
		private bool storedBool = false;
		
		public override void OnEnter ()
		{
			// Must run before DoIt so the stored values are the ones from before this action
			// changed them.
			if (resetOnExit)
				StoreInitialState();

			DoIt();

			if (!everyFrame)
				Finish();
		}

		public override void OnExit ()
		{
			if (resetOnExit)
				RestoreState ();
		}

		public override void OnUpdate()
		{
			if (everyFrame)
				DoIt();
		}

		void StoreInitialState ()
		{
			var go = Fsm.GetOwnerDefaultTarget (gameObject);
			if (go != null)
			{
				var animator = go.GetComponent<Animator> ();
				if (animator != null)
				{
					// Uses the same None checks as DoIt, so only the parameter types this action
					// writes are saved and later restored.
					if (!floatValue.IsNone)
						storedFloat = animator.GetFloat (id.Value);
					if (!intValue.IsNone)
						storedInt = animator.GetInteger (id.Value);
					if (!boolValue.IsNone)
						storedBool = animator.GetBool (id.Value);
				}
			}
		}

		
		void RestoreState ()
		{
			var go = Fsm.GetOwnerDefaultTarget (gameObject);
			if (go != null)
			{
				var animator = go.GetComponent<Animator> ();
				if (animator != null)
				{
					if (!floatValue.IsNone)
						animator.SetFloat (id.Value, storedFloat);
					if (!intValue.IsNone)
						animator.SetInteger (id.Value, storedInt);
					if (!boolValue.IsNone)
						animator.SetBool (id.Value, storedBool);
				}
			}
		}

		void DoIt ()
		{
			var go = Fsm.GetOwnerDefaultTarget (gameObject);
			if (go != null)
			{
				var animator = go.GetComponent<Animator> ();
				if (animator != null)
				{
					if (!floatValue.IsNone)
						animator.SetFloat (id.Value, floatValue.Value);
					if (!intValue.IsNone)
						animator.SetInteger (id.Value, intValue.Value);
					if (!boolValue.IsNone)
						animator.SetBool (id.Value, boolValue.Value);
				}
			}
		}
	}
}
