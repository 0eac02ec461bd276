/*
 * Copies a Fighter's name, class, health, shield, accuracy and dodge from the target into FSM
 * variables. It does this on entry and, with everyFrame set, again each frame.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("Makes LootPanelUI usable from PlayMaker FSM")]
	public class GetFighterData : FsmStateAction
	{
		//--------------------------------------------------------------
		[RequiredField]
		[CheckForComponent(typeof(ModuleData))]
		public FsmOwnerDefault gameObject;

		[UIHint(UIHint.Variable)]
		public FsmString storeShipName;

		[UIHint(UIHint.Variable)]
		public FsmString storeClassName;

		[UIHint(UIHint.Variable)]
		public FsmInt storeHealth;

		[UIHint(UIHint.Variable)]
		public FsmInt storeMaxHealth;

		[UIHint(UIHint.Variable)]
		public FsmInt storeShield;

		[UIHint(UIHint.Variable)]
		public FsmInt storeMaxShield;

		[UIHint(UIHint.Variable)]
		public FsmFloat storeAccuracy;

		[UIHint(UIHint.Variable)]
		public FsmFloat storeDodge;

		public bool everyFrame;
		//--------------------------------------------------------------
		public GetFighterData()
		{
		}
		//--------------------------------------------------------------
		public override void OnEnter()
		{
			// Entry always reads the data once; GetData itself finishes the action when everyFrame
			// is off.
			GetData();
		}
		//--------------------------------------------------------------
		public override void OnUpdate()
		{
			if (everyFrame)
				GetData();
		}
		//--------------------------------------------------------------
		private void GetData()
		{
			// Finish only flags the action as done; the reads below still run in this call.
			if (!everyFrame)
				Finish();
			var go = Fsm.GetOwnerDefaultTarget(gameObject);
			// The target must carry a Fighter whose Module and shield are set, because each is
			// accessed directly.
			Fighter fighter = go.GetComponent<Fighter>();
			storeShipName.Value = fighter.Module.displayName;
			storeClassName.Value = fighter.displayClass;
			storeHealth.Value = fighter.Module.Health;
			storeMaxHealth.Value = fighter.Module.MaxHealth;
			// Shield values come from the fighter's shield, while health and name come from its
			// Module.
			storeShield.Value = fighter.shield.ShieldPoints;
			storeMaxShield.Value = fighter.shield.MaxShieldPoints;
			storeAccuracy.Value = fighter.accuracy;
			storeDodge.Value = fighter.dodge;
		}
		//--------------------------------------------------------------
	}
}
