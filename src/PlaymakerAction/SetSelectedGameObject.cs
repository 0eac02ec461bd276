/*
 * Sets the object that the UI EventSystem treats as selected, once or every frame.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.EventSystems;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory ("SOLRETOR")]
	[Tooltip ("...")]
	public class SetSelectedGameObject : FsmStateAction
	{
		public FsmGameObject selectedGO;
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

		void DoIt ()
		{
			var es = EventSystem.current;
			// Skipped when no EventSystem is current; a null selectedGO value clears the
			// selection.
			if (es != null)
			{
				EventSystem.current.SetSelectedGameObject (selectedGO.Value);
			}
		}
	}
}
