/*
 * Shows a tooltip for as long as the state is active. On entry it gets or creates a tooltip
 * instance from the skin's prefab and writes text into that instance's FSM "text" variable,
 * optionally repeating this every frame. On exit it removes the tooltip. Finish is never called,
 * so the action lasts until the state exits.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using SOLRETOR.UI;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("Will show TooltipPanel. Once state exits the panel is hidden")]
	public class TooltipPanel : FsmStateAction
	{
		public FsmString text;
		public bool updateUiEveryFrame;

		// internal
		PlayMakerFSM fsm;

		public override void OnEnter()
		{
			fsm = CreateIfNeeded.Do<PlayMakerFSM>(UISkin.Instance.tooltipPrefab);

			UpdateUi();
		}

		public override void OnUpdate()
		{
			if ( updateUiEveryFrame )
			{
				UpdateUi();
			}
		}

		public override void OnExit()
		{
			DestroyIfPresent.Do<PlayMakerFSM>(UISkin.Instance.tooltipPrefab);
		}

		private void UpdateUi()
		{
			fsm.FsmVariables.GetFsmString("text").Value = text.Value;
		}
	}
}
