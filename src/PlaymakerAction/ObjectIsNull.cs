/*
 * Tests an FsmObject variable for null, stores the result and sends isNull or isNotNull, either
 * once or every frame.
 */
using System;
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;


namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("Tests if a Object Variable has a null value")]
	public class ObjectIsNull : FsmStateAction
	{
		[RequiredField]
		[UIHint(UIHint.Variable)]
		[Tooltip("The Object variable to test.")]
		public FsmObject object_;
		
		[Tooltip("Event to send if the GamObject is null.")]
		public FsmEvent isNull;
		
		[Tooltip("Event to send if the GamObject is NOT null.")]
		public FsmEvent isNotNull;
		
		[UIHint(UIHint.Variable)]
		[Tooltip("Store the result in a bool variable.")]
		public FsmBool storeResult;
		
		[Tooltip("Repeat every frame.")]
		public bool everyFrame;
		
		public override void Reset()
		{
			// Reset restores the editor defaults: no variables or events assigned, and a single
			// check.
			object_ = null;
			isNull = null;
			isNotNull = null;
			storeResult = null;
			everyFrame = false;
		}

		public override void OnEnter()
		{
			DoIsGameObjectNull();

			if (!everyFrame)
			{
				Finish();
			}
		}

		public override void OnUpdate()
		{
			DoIsGameObjectNull();
		}

		void DoIsGameObjectNull()
		{
		    // Value is a UnityEngine.Object, so Unity's overloaded == also treats a destroyed
		    // object as null; the local name hides the event field, which is why the next line
		    // uses this.isNull.
		    bool isNull = object_.Value == null;
			storeResult.Value = isNull;
			Fsm.Event(isNull ? this.isNull : isNotNull);
		}
	}
	
}
