/*
 * On state entry, resizes a window narrower than 1360 or shorter than 768 to 1366 by 768, keeping
 * the current fullscreen mode.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("")]
	public class GameStartupCode : FsmStateAction
	{
		//--------------------------------------------------------------
		public override void OnEnter()
		{
			if (Screen.width < 1360 || Screen.height < 768)
				Screen.SetResolution(1366, 768, Screen.fullScreen);
		}
		//--------------------------------------------------------------
	}
}
