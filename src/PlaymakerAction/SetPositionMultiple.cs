/*
 * Moves every GameObject in an array to one world position, once or every frame.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory ("SOLRETOR")]
	[Tooltip ("...")]
	public class SetPositionMultiple : FsmStateAction
	{
		[ArrayEditor (VariableType.GameObject)]
		public FsmArray gameObjects;
		public FsmVector3 vector;
		public bool everyFrame;

		public override void OnEnter ()
		{
			DoIt();

			if (!everyFrame)
				Finish();
		}

		public override void OnUpdate()
		{
			DoIt();
		}

		public void DoIt ()
		{
			// Entries that are null or not GameObjects are skipped; all valid objects get the same
			// position, so they end up overlapping.
			foreach (object o in gameObjects.Values)
			{
				GameObject go = o as GameObject;
				if (go != null)
				{
					go.transform.position = vector.Value;
				}
			}
		}
	}
}
