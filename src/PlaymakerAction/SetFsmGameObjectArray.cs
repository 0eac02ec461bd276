/*
 * Copies a GameObject array into a named array variable of another FSM, once or every frame. The
 * target FSM is looked up by object and optional FSM name and then cached. The variable is found
 * by scanning that FSM's array variables by name, and a missing variable logs a warning.
 */
using System;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory ("SOLRETOR")]
	[Tooltip ("Just like other SetFsm... actions provided by Playmaker, but for array")]
	public class SetFsmGameObjectArray : FsmStateAction
	{
		[RequiredField]
		[Tooltip ("The GameObject that owns the FSM.")]
		public FsmOwnerDefault gameObject;

		[UIHint (UIHint.FsmName)]
		[Tooltip ("Optional name of FSM on Game Object")]
		public FsmString fsmName;

		[RequiredField]
		[UIHint (UIHint.FsmGameObject)]
		[Tooltip ("The name of the FSM variable.")]
		public FsmString variableName;
		
		[ArrayEditor (VariableType.GameObject)]
		[Tooltip ("Set the value of the variable.")]
		public FsmArray setValue;

		[Tooltip ("Repeat every frame. Useful if the value is changing.")]
		public bool everyFrame;
		
		/// <summary>
		/// Cache keys for the FSM lookup: fsm is resolved again only when the target object or FSM
		/// name differs from the previous call.
		/// </summary>
		UnityEngine.GameObject goLastFrame;
		string fsmNameLastFrame;		
		PlayMakerFSM fsm;
		
		public override void Reset()
		{
			gameObject = null;
			fsmName = string.Empty;
			setValue = null;
			everyFrame = false;
		}
		
		public override void OnEnter()
		{
			DoSetFsmGameObject();
			
			if (!everyFrame)
				Finish();
		}
		
		public override void OnUpdate()
		{
			DoSetFsmGameObject();
		}
		
		void DoSetFsmGameObject()
		{
			var go = Fsm.GetOwnerDefaultTarget(gameObject);
			if (go == null)
				return;
			
			if (go != goLastFrame || fsmName.Value != fsmNameLastFrame)
			{
				goLastFrame = go;
				fsmNameLastFrame = fsmName.Value;				
				fsm = ActionHelpers.GetGameObjectFsm (go, fsmName.Value);
			}
			
			// With no matching FSM on the target the call does nothing and logs no warning.
			if (fsm == null) 
				return;

			var fsmArray = FindFsmArray (variableName.Value, fsm.FsmVariables.ArrayVariables);
			if (fsmArray != null)
			{
				// A null setValue clears the target's values; otherwise the values are taken from
				// setValue through CopyValues.
				if (setValue == null)
					fsmArray.Values = null;
				else
					fsmArray.CopyValues (setValue);
			}
			else
			{
				LogWarning("Could not find variable: " + variableName.Value);
			}
		}

		/// <summary>
		/// Linear search that returns the first array variable whose Name matches exactly, or null
		/// when none does.
		/// </summary>
		static FsmArray FindFsmArray (string name, FsmArray[] arrayVariables)
		{
			for (int i = 0; i < arrayVariables.Length; ++i)
			{
				if (arrayVariables[i].Name == name)
					return arrayVariables[i];
			}

			return null;
		}
		
	}
}
