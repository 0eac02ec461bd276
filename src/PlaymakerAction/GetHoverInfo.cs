/*
 * Produces hover text for dataObject: a Hoverable's refreshed hoverText, else the object's name,
 * else an empty string when no object is set.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("Reads HoverInfoData")]
	public class GetHoverInfo : FsmStateAction
	{
		public FsmGameObject dataObject;
		public FsmString storeText;
		public bool everyFrame;
		
		public override void Reset()
		{
			dataObject = null;
			storeText = null;
			everyFrame = false;
		}
		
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
			// With everyFrame false the action finishes in OnEnter, so this repeats the lookup
			// only while everyFrame is set.
			DoIt();
		}
		
		void DoIt()
		{
			if (dataObject.Value != null)
			{
				Hoverable hoverable = dataObject.Value.GetComponent<Hoverable>();
				if (hoverable != null)
				{
					// Called before hoverText is read, so the stored value is whatever this call
					// produces.
					hoverable.UpdateHoverText();
					storeText.Value = hoverable.hoverText;
				}
				else
				{
					storeText.Value = dataObject.Value.name;
				}
			}
			else
			{
				storeText.Value = string.Empty;
			}
		}
	}
}
