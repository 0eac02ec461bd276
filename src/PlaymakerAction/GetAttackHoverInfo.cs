/*
 * Fills tooltip data for hovering over a possible attack target: hit and critical percentages,
 * damage, a hit-chance color and an icon. It reads the hovered object's Ownership and the module
 * currently selected in the UI event system. storeShouldShow becomes true only when that module is
 * a weapon and its owner differs from the target's. The chances come from
 * DecideOutcome.CalcChances, which receives the selected module and the hovered object.
 */
using UnityEngine.EventSystems;

namespace SOLRETOR.PlaymakerAction
{
	[HutongGames.PlayMaker.ActionCategory("SOLRETOR")]
	[HutongGames.PlayMaker.Tooltip("Reads HoverInfoData")]
	public class GetAttackHoverInfo : HutongGames.PlayMaker.FsmStateAction
	{
		public HutongGames.PlayMaker.FsmGameObject hoveredGo;

		[HutongGames.PlayMaker.Tooltip("storeTargetIcon will get this sprite value if we are targeting a ship")]
		[HutongGames.PlayMaker.ObjectType(typeof(UnityEngine.Sprite))]
		public HutongGames.PlayMaker.FsmObject shipTargetIcon;

		[HutongGames.PlayMaker.ObjectType(typeof(UnityEngine.Sprite))]
		public HutongGames.PlayMaker.FsmObject otherTargetIcon;

		[HutongGames.PlayMaker.UIHint(HutongGames.PlayMaker.UIHint.Variable)]
		public HutongGames.PlayMaker.FsmBool storeShouldShow;

		[HutongGames.PlayMaker.UIHint(HutongGames.PlayMaker.UIHint.Variable)]
		public HutongGames.PlayMaker.FsmString storeHitPercentText;

		[HutongGames.PlayMaker.UIHint(HutongGames.PlayMaker.UIHint.Variable)]
		public HutongGames.PlayMaker.FsmString storeDamageText;

		[HutongGames.PlayMaker.UIHint(HutongGames.PlayMaker.UIHint.Variable)]
		public HutongGames.PlayMaker.FsmString storeCriticalPercentText;

		[HutongGames.PlayMaker.UIHint(HutongGames.PlayMaker.UIHint.Variable)]
		public HutongGames.PlayMaker.FsmColor storeHitColor; 

		[HutongGames.PlayMaker.UIHint(HutongGames.PlayMaker.UIHint.Variable)]
		[HutongGames.PlayMaker.ObjectType(typeof(UnityEngine.Sprite))]
		public HutongGames.PlayMaker.FsmObject storeTargetIcon;

		public bool everyFrame;
	   //--------------------------------------------------------------
		public override void OnEnter()
		{
			DoIt();
			if (!everyFrame) 
				Finish();
		}
		//--------------------------------------------------------------
		public override void OnUpdate()
		{
			DoIt();
		}
		//--------------------------------------------------------------
		void DoIt()
		{
			// Cleared first so every early exit leaves the tooltip hidden; in that case the other
			// outputs keep their previous values.
			storeShouldShow.Value = false;

			var targetOwnership = hoveredGo.Value != null ? hoveredGo.Value.GetComponent<Ownership>() : null;
			if (targetOwnership == null)
				return;
			
			// Reads EventSystem.current directly, so an active event system must exist in the
			// scene.
			var currentSelectedGameObject = EventSystem.current.currentSelectedGameObject;	
			if (currentSelectedGameObject != null && currentSelectedGameObject)
			{
				var selectedModuleData = currentSelectedGameObject.GetComponent<ModuleData>();
				// Only a selected weapon aimed at a target with a different owner produces data.
				if (selectedModuleData != null)
				if (selectedModuleData.type == ModuleData.Type.Weapon)
				if (selectedModuleData.Ownership.GetOwner() != targetOwnership.GetOwner())
				{
					float hitChance, deflectChance, critChance;
					int damage;
					DecideOutcome.CalcChances(out hitChance, out deflectChance, out critChance, out damage, selectedModuleData, hoveredGo.Value);

					var global = GlobalVisualSettings.Instance;
					// Without global settings, a plain white texture is sampled; a missing
					// spectrum texture gives plain white.
					var hitSpecter = global == null ? UnityEngine.Texture2D.whiteTexture : global.hitColorSpecter;
					// Samples along the texture's vertical middle at u = hitChance, so 0 takes the
					// left edge and 1 the right edge.
					storeHitColor.Value = hitSpecter == null ? UnityEngine.Color.white : hitSpecter.GetPixelBilinear(hitChance, 0.5f);

					// Module-tagged targets use their own module icon, IntViewShip-tagged ones use
					// shipTargetIcon, and anything else uses otherTargetIcon.
					if (hoveredGo.Value.tag == "Module")
						storeTargetIcon.Value = hoveredGo.Value.GetComponent<ModuleData>().icon;
					else if (hoveredGo.Value.tag == "IntViewShip")
						storeTargetIcon.Value = shipTargetIcon.Value;	
					else
						storeTargetIcon.Value = otherTargetIcon.Value;

					// Rounded to a whole percent; for example, 0.756 becomes "76%".
					storeHitPercentText.Value = string.Format("{0:0}%", hitChance * 100.0f);
					storeDamageText.Value = damage.ToString();
					// The critical text is hitChance times critChance. For example, 0.8 and 0.25
					// give "20.0%".
					storeCriticalPercentText.Value = string.Format("{0:0.0}%", hitChance * critChance * 100.0f);
					storeShouldShow.Value = true;
					return;
				}
			}
		}
		//--------------------------------------------------------------
	}
}
