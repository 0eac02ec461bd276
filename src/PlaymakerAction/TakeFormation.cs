/*
 * Places a set of ship GameObjects into a battle formation. OnEnter copies the FsmArray into a
 * plain array and hands it to DoIt. For each index, DoIt puts the ship at its slot's fly-in
 * transform and writes the slot's start and target pose into the ship's PlayMakerFSM variables.
 * Ship i is paired with formation.ships[i], so the formation needs at least as many entries as
 * ships passed in.
 */
using UnityEngine;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("...")]
	public class TakeFormation : FsmStateAction
	{
		[ObjectType(typeof(IntviewBattleFormation))]
		public FsmObject intviewBattleFormation;
		[ArrayEditor(VariableType.GameObject)]
		public FsmArray ships;

		public override void OnEnter()
		{
			// Finish runs first, so the action completes on entry whether or not a formation and
			// ships were supplied.
			Finish();

			IntviewBattleFormation formation = intviewBattleFormation.Value as IntviewBattleFormation;
			if ( formation != null && ships.Values.Length > 0 )
			{
				GameObject[] shipsGos = new GameObject[ships.Length];
				for ( int si = 0; si < ships.Length; ++si )
				{
					shipsGos[si] = (GameObject)ships.Get(si);
				}
				DoIt(formation, shipsGos);
			}
		}

		public static void DoIt(IntviewBattleFormation formation, IList<GameObject> ships)
		{
			for ( int si = 0; si < ships.Count; ++si )
			{
				IntviewBattleFormation.Ship fs = formation.ships[si];
				GameObject shipGo = ships[si];

				Transform shipTr = shipGo.GetComponent<Transform>();
				// The ship is snapped to the fly-in pose here, while "fly to pos" below tells its
				// own FSM where to move it.
				shipTr.position = fs.flyInFrom.position;
				shipTr.rotation = fs.flyInFrom.rotation;

				PlayMakerFSM flyFsm = shipGo.GetComponent<PlayMakerFSM>();
				flyFsm.FsmVariables.GetFsmVector3("fly to pos").Value = fs.pos.position;

				// These three variables are null-checked before writing, so a ship FSM that lacks
				// any of them is left alone for that value.
				FsmVector3 flyFromPos = flyFsm.FsmVariables.FindFsmVector3("fly from pos");
				if ( flyFromPos != null )
				{
					flyFromPos.Value = fs.flyInFrom.position;
				}

				FsmQuaternion flyFromRot = flyFsm.FsmVariables.GetFsmQuaternion("fly from rot");
				if ( flyFromRot != null )
				{
					flyFromRot.Value = fs.flyInFrom.rotation;
				}

				FsmQuaternion flyToRot = flyFsm.FsmVariables.GetFsmQuaternion("fly to rot");
				if ( flyToRot != null )
				{
					flyToRot.Value = fs.pos.rotation;
				}
			}
		}
	}
}
