/*
 * Counts the GameObjects in an array that sit on a chosen layer and pass an ownership filter,
 * optionally stores the count, and fires yesEvent when at least one matches or noEvent otherwise.
 * OwnerCheck is public and static, so other code can reuse the same filter.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory ("SOLRETOR")]
	[Tooltip ("Checks if selection contains any GOs with given layer")]
	public class SelectionContains : FsmStateAction
	{
		[ArrayEditor (VariableType.GameObject)]
		public FsmArray selection;
		[UIHint (UIHint.Layer)]
		public FsmInt layerMask;
		public FsmBool mineCheck;
		public FsmBool notMineCheck;

		[UIHint (UIHint.Variable)]
		public FsmInt storeCount;

		public FsmEvent yesEvent;
		public FsmEvent noEvent;

		public override void OnEnter ()
		{
			DoIt ();
			Finish();
		}

		void DoIt ()
		{
			int count = 0;
			for (int i = 0; i < selection.Length; ++i)
			{
				GameObject go = selection.Get(i) as GameObject;
				// layerMask.Value is compared to go.layer as a layer index, not as a bit mask;
				// null entries are skipped.
				if (go != null && go.layer == layerMask.Value && OwnerCheck (go, mineCheck.Value, notMineCheck.Value))
					 ++count;
			}

			if (storeCount != null && !storeCount.IsNone)
				storeCount.Value = count;

			Fsm.Event ((count > 0) ? yesEvent : noEvent);
		}
		
		public static bool OwnerCheck (GameObject go, bool mineCheck, bool notMineCheck)
		{
			// With neither flag set every object passes, even one without Ownership; with both
			// set, any object that has Ownership passes.
			if (!mineCheck && !notMineCheck)
				return true;

			var own = go.GetComponent<Ownership> ();
			if (own == null)
				return false;

			if (mineCheck && own.GetOwner () == Ownership.Owner.Me)
				return true;

			if (notMineCheck && own.GetOwner () != Ownership.Owner.Me)
				return true;


			return false;
		}

	}
}
