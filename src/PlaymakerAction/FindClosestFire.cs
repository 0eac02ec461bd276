/*
 * Looks through the cached fires for one with a point within feelRange of the crewmember, stores
 * that point and sends found, or sends notFound. The crewmember is resolved once on enter and
 * reused by every later update while everyFrame keeps the action running.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("...")]
	public class FindClosestFire : FsmStateAction
	{
		[Tooltip("Crewmember who does it")]
		public FsmOwnerDefault gameObject;

        GameObject crewGO;

        /// <summary>
        /// The range value is passed unchanged to each fire's FindClosest.
        /// </summary>
        [Tooltip("Fire cell count")]
        public FsmInt feelRange = new FsmInt { Value = 2 };

		public FsmVector3 storeFirePos;

		public FsmEvent found;

		public FsmEvent notFound;

		public bool everyFrame;

		public override void OnEnter()
		{
			// Resolved only here, so updates keep using the object found when the state was
			// entered.
			crewGO = Fsm.GetOwnerDefaultTarget(gameObject);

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
			var fires = PerFrameCache.FindFires();
			// The first fire with a point in range decides the result; otherwise notFound is sent.
			foreach (var f in fires)
			{
				Vector3 firePos;
				if (f.FindClosest(out firePos, crewGO.transform.position, feelRange.Value))
				{
					storeFirePos.Value = firePos;
					Fsm.Event(found);
					return;
				}
			}
			Fsm.Event(notFound);
		}
	}
}
