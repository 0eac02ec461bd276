/*
 * Mirrors the scrap yields of a target's ModuleData into six resource rows of a UI. Each row's
 * GameObject is shown only when its amount is nonzero, and its Text shows the amount either way.
 * The credits row is always hidden and set to "0". If no target resolves or it has no ModuleData,
 * the noModule event is sent and the UI is left as it was. DoIt runs once on enter, or on every
 * update when everyFrame is set, in which case the action never finishes.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("...")]
	public class FillModuleScrapInfoUI : FsmStateAction
	{
		[RequiredField]
		[CheckForComponent(typeof(ModuleData))]
		public FsmOwnerDefault gameObject;

		public FsmGameObject getFuelGO;

        [ObjectType(typeof(UnityEngine.UI.Text))]
        public FsmObject getFuelText;

        public FsmGameObject getOrganicsGO;

        [ObjectType(typeof(UnityEngine.UI.Text))]
        public FsmObject getOrganicsText;

        public FsmGameObject getExplosivesGO;

        [ObjectType(typeof(UnityEngine.UI.Text))]
        public FsmObject getExplosivesText;

        public FsmGameObject getExoticsGO;

        [ObjectType(typeof(UnityEngine.UI.Text))]
        public FsmObject getExoticsText;

        public FsmGameObject getSyntheticsGO;

        [ObjectType(typeof(UnityEngine.UI.Text))]
        public FsmObject getSyntheticsText;

        public FsmGameObject getMetalsGO;

        [ObjectType(typeof(UnityEngine.UI.Text))]
        public FsmObject getMetalsText;

        public FsmGameObject getCreditsGO;

        [ObjectType(typeof(UnityEngine.UI.Text))]
        public FsmObject getCreditsText;

		public FsmEvent noModule;

		public bool everyFrame;

		public override void OnEnter()
		{
			DoIt();

			// With everyFrame set the action stays running so OnUpdate keeps refreshing; otherwise
			// it completes after one fill.
			if (!everyFrame)
			{
				Finish();
			}
		}

		public override void OnUpdate()
		{
			if (everyFrame)
			{
				DoIt();	
				
			}
		}

		private void DoIt()
		{
			// Resolves either the FSM owner or the object set in the field, depending on the
			// FsmOwnerDefault setting.
			var go = Fsm.GetOwnerDefaultTarget(gameObject);
			if (go == null)
			{
				Fsm.Event(noModule);
				return;
			}

			var module = go.GetComponent<ModuleData>();
			if (module == null)
			{
				Fsm.Event(noModule);
				return;
			}

			// Every row GameObject and Text field must be assigned, since each is dereferenced
			// without a check; e.g. scrapGetFuel 0 hides the fuel row but its text is still set to
			// "0".
			getFuelGO.Value.SetActive(module.scrapGetFuel != 0);
			(getFuelText.Value as UnityEngine.UI.Text).text = module.scrapGetFuel.ToString();

			getOrganicsGO.Value.SetActive(module.scrapGetOrganics != 0);
			(getOrganicsText.Value as UnityEngine.UI.Text).text = module.scrapGetOrganics.ToString();

			getExplosivesGO.Value.SetActive(module.scrapGetExplosives != 0);
			(getExplosivesText.Value as UnityEngine.UI.Text).text = module.scrapGetExplosives.ToString();
			
			getExoticsGO.Value.SetActive(module.scrapGetExotics != 0);
			(getExoticsText.Value as UnityEngine.UI.Text).text = module.scrapGetExotics.ToString();

			getSyntheticsGO.Value.SetActive(module.scrapGetSynthetics != 0);
			(getSyntheticsText.Value as UnityEngine.UI.Text).text = module.scrapGetSynthetics.ToString();

			getMetalsGO.Value.SetActive(module.scrapGetMetals != 0);
			(getMetalsText.Value as UnityEngine.UI.Text).text = module.scrapGetMetals.ToString();

			// Credits are not read from the module; the row is forced hidden with a fixed "0".
			getCreditsGO.Value.SetActive(false);
			(getCreditsText.Value as UnityEngine.UI.Text).text = "0";
			
		}
	}
}
