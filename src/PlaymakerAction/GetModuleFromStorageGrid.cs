/*
 * Copies the itemGo reference from a ModuleUIGridElement on the target object into storeModuleGO
 * once, then finishes; when the target or the component is missing, storeModuleGO keeps its
 * previous value.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using HutongGames.PlayMaker.Extensions;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	
	[ActionCategory("SOLRETOR")]
	[Tooltip("...")]
	public class GetModuleFromStorageGrid : FsmStateAction
	{
		[CheckForComponent(typeof(ModuleUIGridElement))]		
		public FsmOwnerDefault gameObject;
		
		[UIHint(UIHint.Variable)]
		public FsmGameObject storeModuleGO;
		
		public override void OnEnter()
		{
			DoIt();
			Finish();
		}
		
		void DoIt()
		{
			GameObject go = this.Fsm.GetOwnerDefaultTarget(gameObject);
			if (go != null)
			{
				ModuleUIGridElement gridElement = go.GetComponent<ModuleUIGridElement>();
				if (gridElement != null)
				{
					this.storeModuleGO.Value = gridElement.itemGo;
				}
			}
		}
		
	}
	
}
