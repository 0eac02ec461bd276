/*
 * Copies the array's values on entry, then each frame compares the live values with that copy,
 * setting storeResult and firing changedEvent when they differ.
 */
using HutongGames.PlayMaker;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("...")]
	public class GameObjectArrayChanged : FsmStateAction
	{
		[ArrayEditor(VariableType.GameObject)]
		public FsmArray arrayVariable;

		public FsmEvent changedEvent;

		[UIHint(UIHint.Variable)]
		public FsmBool storeResult;

		object[] previousArrayContents;

		//--------------------------------------------------------------
		public override void OnEnter()
		{
			if (arrayVariable.IsNone)
			{
				Finish();
				return;
			}

			// The snapshot is taken only here, so the event repeats every frame while the contents
			// differ from their state at entry.
			previousArrayContents = new object[arrayVariable.Length];
			arrayVariable.Values.CopyTo(previousArrayContents, 0);
		}
		//--------------------------------------------------------------
		public override void OnUpdate()
		{
			storeResult.Value = false;

			if (!SolretorUtil.ArrayContentsEqual(arrayVariable.Values, previousArrayContents))
			{
				storeResult.Value = true;
				Fsm.Event(changedEvent);
			}
		}
	}
}
