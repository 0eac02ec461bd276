/*
 * On entry and every frame, publishes the UI object under the pointer, read from the static
 * hoveredUiGameObject, into FSM variables. The hover text comes from the object's HoverableUI
 * after asking it to refresh, falls back to the object's name, and is empty when nothing is
 * hovered.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("...")]
	public class UIHoverManager : FsmStateAction
	{
		public static GameObject hoveredUiGameObject;

		[UIHint(UIHint.Variable)]
		public FsmGameObject storeGameObject;
		[UIHint(UIHint.Variable)]
		public FsmString storeHoverText;

		public override void OnEnter()
		{
			DoIt();
		}

		public override void OnUpdate()
		{
			DoIt();
		}

		void DoIt()
		{
			storeGameObject.Value = hoveredUiGameObject;
			if ( hoveredUiGameObject != null )
			{
				HoverableUI hover = hoveredUiGameObject.GetComponent<HoverableUI>();
				if ( hover != null )
				{
					hover.UpdateHoverText();
				}
				// Literal backslash-n pairs in the hover text become real line breaks, for example
				// "Fuel\nLow" shows on two lines.
				storeHoverText.Value = hover != null ? hover.hoverText.Replace("\\n", "\n") : hoveredUiGameObject.name;
			}
			else
			{
				storeHoverText.Value = string.Empty;
			}
		}
	}
}
