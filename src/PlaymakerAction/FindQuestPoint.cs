/*
 * Searches the objects tagged POI for a QuestPoint whose questFsmId and questPointId both equal
 * the inputs, and stores the first match or null.
 */
using HutongGames.PlayMaker;
using SOLRETOR.Space;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("Finds QuestPoint by its fsm and point id and stores the result")]
	public class FindQuestPoint : FsmStateAction
	{
		public FsmString questFsmId;

		[RequiredField]
		public FsmString questPointId;

		[RequiredField]
		public FsmGameObject store;

		public override void Reset()
		{
			questFsmId = null;
			questPointId = null;
			store = null;
		}

		public override void OnEnter()
		{
			// Finish does not stop the rest of this call from running, so the search below still
			// completes.
			Finish();
			// Cleared first so a failed search leaves null rather than an earlier result.
			store.Value = null;
			var res = GameObject.FindGameObjectsWithTag("POI");
			foreach (var go in res)
			{
				var qp = go.GetComponent<QuestPoint>();
				if (qp != null && qp.questFsmId == questFsmId.Value && qp.questPointId == questPointId.Value)
				{
					store.Value = go;
					break;
				}
			}
        }
	}
}
