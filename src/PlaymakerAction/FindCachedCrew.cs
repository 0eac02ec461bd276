/*
 * Stores the GameObjects of the crewmembers found through PerFrameCache into store, either all of
 * them or, when filterByOwner is set, only those whose owner equals owner. Nothing happens when
 * store is None. It runs on enter and again on each update while everyFrame keeps the action
 * running.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("...")]
	public class FindCachedCrew : FsmStateAction
	{
		public FsmBool filterByOwner;

        [ObjectType(typeof(Ownership.Owner))]
        public FsmEnum owner;

		[ArrayEditor(VariableType.GameObject)]
		[UIHint(UIHint.Variable)]
		public FsmArray store;

		public bool everyFrame;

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
			DoIt();
		}

		void DoIt()
		{
			if (store.IsNone)
			{
				return;
			}

			// Null crewmembers are always excluded; the owner test only applies when filterByOwner
			// is true.
			var l = (System.Collections.Generic.List<Crewmember>)PerFrameCache.FindCrewmembers(c => (c != null && (!filterByOwner.Value || c.Ownership.GetOwner() == (Ownership.Owner)owner.Value)));
			store.Values = l.ConvertAll(c => c.gameObject).ToArray();
		}
	}
}
