/*
 * Narrows the selection array in place through a fixed order of optional steps: drop null entries,
 * drop objects on any removeLayerMask layer, keep only objects on a keepLayerMask layer, keep only
 * objects owned by Me, keep only objects not owned by Me, then trim to the first survivor. Objects
 * that drop out get OnDeselect through the EventSystems handlers before the array is replaced, and
 * then selectionNotEmpty or selectionEmpty is sent based on the new length. The steps after
 * removeNulls read each item as a GameObject, so null entries must be removed first whenever they
 * can occur.
 */
using System.Collections.Generic;


using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.EventSystems;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("...")]
	public class FilterSelection : FsmStateAction
	{
		[ArrayEditor(VariableType.GameObject)]
		public FsmArray selection;

		public FsmBool removeNulls;

		public FsmBool removeLayers;
		
		[UIHint(UIHint.Layer)]
		public FsmInt[] removeLayerMask;

		public FsmBool keepLayers;

		[UIHint(UIHint.Layer)]
		public FsmInt[] keepLayerMask;

		public FsmBool keepMine;

		public FsmBool keepNotMine;

		public FsmBool keepOnlyOne;

		public FsmEvent selectionEmpty;

		public FsmEvent selectionNotEmpty;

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
			if (everyFrame)
			{
				DoIt();
			}
		}

		void DoIt()
		{
			var l = new List<object>(selection.Values);
			if (removeNulls.Value)
			{
				l.RemoveAll(item => (item as GameObject) == null);
			}

			if (removeLayers.Value)
			{
				int intMask = ArrayMaskToIntMask(removeLayerMask);
				l.RemoveAll(item => ((1 << (item as GameObject).layer) & intMask) != 0);
			}

			if (keepLayers.Value)
			{
				int intMask = ArrayMaskToIntMask(keepLayerMask);
				l.RemoveAll(item => ((1 << (item as GameObject).layer) & intMask) == 0);
			}

			// An object without an Ownership component is dropped by both ownership steps;
			// enabling keepMine and keepNotMine together always empties the list.
			if (keepMine.Value)
			{
				l.RemoveAll(item =>
				{
					var ownership = (item as GameObject).GetComponent<Ownership>();
					return (ownership == null || ownership.GetOwner() != Ownership.Owner.Me);
				});
			}

			if (keepNotMine.Value)
			{
				l.RemoveAll(item =>
				{
					var ownership = (item as GameObject).GetComponent<Ownership>();
					return (ownership == null || ownership.GetOwner() == Ownership.Owner.Me);
				});
			}

			// Keeps only the first item remaining after the earlier filters, in the selection's
			// original order.
			if (keepOnlyOne.Value && l.Count > 1)
			{
				l.RemoveRange(1, l.Count - 1);
			}

			for (int i = 0; i < selection.Length; ++i)
			{
				var go = selection.Get(i) as GameObject;
				// Only objects that were selected and did not survive get deselected; null entries
				// are skipped.
				if (go != null && !l.Contains(go))
				{
					ExecuteEvents.Execute<IDeselectHandler>(go, null, (x, y) => { x.OnDeselect(null); });
				}
			}

			selection.Values = l.ToArray();

			// The event is chosen from the filtered selection, not the original one.
			Fsm.Event(selection.Length > 0 ? selectionNotEmpty : selectionEmpty);
		}
		
		/// <summary>
		/// ORs one bit per layer number; e.g. layers 8 and 9 give 256 | 512 = 768.
		/// </summary>
		public static int ArrayMaskToIntMask (FsmInt[] layers) 
		{
			int mask = 0;
			for (var i = 0; i < layers.Length; ++i) {
				mask |= (1 << layers[i].Value);
			}
			return mask;
		}
	}
}
