/*
 * Fills the resource panel for one owner: for each of six resources it writes recent production
 * and consumption rates into two Text fields and builds hover text for a HoverableUI. Player data
 * comes from PerFrameCache, and if none exists for the owner nothing is updated. Every resource
 * block follows the same pattern and passes lambdas that read a module's current and maximum
 * amount to FillResourceHoverUI, which lists the owner's modules able to hold that resource. DoIt
 * runs on enter and, with everyFrame, on each update while the action stays running.
 */
using System;
using System.Text;


using HutongGames.PlayMaker;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("...")]
	public class FillPlayerStatsUI : FsmStateAction
    {
		[RequiredField]
		[ObjectType(typeof(Ownership.Owner))]
		public FsmEnum owner;

        [ObjectType(typeof(Text))]
        public FsmObject fuelProdText;

        [ObjectType(typeof(Text))]
        public FsmObject fuelConsText;

        [ObjectType(typeof(HoverableUI))]
        public FsmObject fuelHover;

        [ObjectType(typeof(Text))]
        public FsmObject organicsProdText;

        [ObjectType(typeof(Text))]
        public FsmObject organicsConsText;

        [ObjectType(typeof(HoverableUI))]
        public FsmObject organicsHover;

        [ObjectType(typeof(Text))]
        public FsmObject explosivesProdText;

        [ObjectType(typeof(Text))]
        public FsmObject explosivesConsText;

        [ObjectType(typeof(HoverableUI))]
        public FsmObject explosivesHover;

        [ObjectType(typeof(Text))]
        public FsmObject exoticsProdText;

        [ObjectType(typeof(Text))]
        public FsmObject exoticsConsText;

        [ObjectType(typeof(HoverableUI))]
        public FsmObject exoticsHover;

        [ObjectType(typeof(Text))]
        public FsmObject syntheticsProdText;

        [ObjectType(typeof(Text))]
        public FsmObject syntheticsConsText;

        [ObjectType(typeof(HoverableUI))]
        public FsmObject syntheticsHover;

        [ObjectType(typeof(Text))]
        public FsmObject metalsProdText;

        [ObjectType(typeof(Text))]
        public FsmObject metalsConsText;

        [ObjectType(typeof(HoverableUI))]
        public FsmObject metalsHover;

        public bool everyFrame;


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
			DoIt();
		}

		void DoIt()
		{
			// When no data is found, the texts keep whatever they showed last.
			var pd = PerFrameCache.FindPlayerData((Ownership.Owner)owner.Value);
			if (pd == null) // I don't like it but I have no other way to check if we are not in the game. Yet. Or if there is a bug.
            {
                return;
            }

            var ownr = (Ownership.Owner)owner.Value;


            // Both rates are scaled by 60 and consumption is negated, so e.g. a production speed
            // of 0.05 shows "+3.0" and a consumption speed of 0.02 gives -1.2, shown "-1.2".
            var prod = 60.0f * pd.GetRecentFuelProductionSpeed(null);
            // The third format section handles zero, so idle production shows "+0" and idle
            // consumption "-0"; a value that rounds to zero, such as 0.01, also takes that section
            // and shows "+0".
            var cons = -60.0f * pd.GetRecentFuelConsumptionSpeed(null);
            (fuelProdText.Value as Text).text = prod.ToString("+0.0;-0.0;+0");
            (fuelConsText.Value as Text).text = cons.ToString("+0.0;-0.0;-0");
            // The two lambdas read the current and maximum fuel of a module; the same pattern
            // repeats below for each other resource.
            FillResourceHoverUI(fuelHover, ownr, m => m.Container.Fuel, m => m.Container.MaxFuel, "fuel");

            prod = 60.0f * pd.GetRecentOrganicsProductionSpeed(null);
            cons = -60.0f * pd.GetRecentOrganicsConsumptionSpeed(null);
            (organicsProdText.Value as Text).text = prod.ToString("+0.0;-0.0;+0");
            (organicsConsText.Value as Text).text = cons.ToString("+0.0;-0.0;-0");
            FillResourceHoverUI(organicsHover, ownr, m => m.Container.Organics, m => m.Container.MaxOrganics, "organics");

            prod = 60.0f * pd.GetRecentExplosivesProductionSpeed(null);
            cons = -60.0f * pd.GetRecentExplosivesConsumptionSpeed(null);
            (explosivesProdText.Value as Text).text = prod.ToString("+0.0;-0.0;+0");
            (explosivesConsText.Value as Text).text = cons.ToString("+0.0;-0.0;-0");
            FillResourceHoverUI(explosivesHover, ownr, m => m.Container.Explosives, m => m.Container.MaxExplosives, "explosives");

            prod = 60.0f * pd.GetRecentExoticsProductionSpeed(null);
            cons = -60.0f * pd.GetRecentExoticsConsumptionSpeed(null);
            (exoticsProdText.Value as Text).text = prod.ToString("+0.0;-0.0;+0");
            (exoticsConsText.Value as Text).text = cons.ToString("+0.0;-0.0;-0");
            FillResourceHoverUI(exoticsHover, ownr, m => m.Container.Exotics, m => m.Container.MaxExotics, "exotics");

            prod = 60.0f * pd.GetRecentSyntheticsProductionSpeed(null);
            cons = -60.0f * pd.GetRecentSyntheticsConsumptionSpeed(null);
            (syntheticsProdText.Value as Text).text = prod.ToString("+0.0;-0.0;+0");
            (syntheticsConsText.Value as Text).text = cons.ToString("+0.0;-0.0;-0");
            FillResourceHoverUI(syntheticsHover, ownr, m => m.Container.Synthetics, m => m.Container.MaxSynthetics, "synthetics");

            prod = 60.0f * pd.GetRecentMetalsProductionSpeed(null);
            cons = -60.0f * pd.GetRecentMetalsConsumptionSpeed(null);
            (metalsProdText.Value as Text).text = prod.ToString("+0.0;-0.0;+0");
            (metalsConsText.Value as Text).text = cons.ToString("+0.0;-0.0;-0");
            FillResourceHoverUI(metalsHover, ownr, m => m.Container.Metals, m => m.Container.MaxMetals, "metals");
        }

        /// <summary>
        /// Builds the hover text for one resource from the modules the owner has; get and getMax
        /// select which resource is read.
        /// </summary>
        static void FillResourceHoverUI(FsmObject hoverObj, Ownership.Owner owner, Func<ModuleData, int> get, Func<ModuleData, int> getMax, string resourceName)
        {
            // hoverObj must hold a HoverableUI, as the result is used without a null check.
            var h = hoverObj.Value as HoverableUI;
            // While the element is not hovered, the text is cleared and the module search is
            // skipped, so the search only runs while the pointer is over it.
            if (!h.hover)
            {
                h.hoverText = string.Empty;
                return;
            }

            // Keeps only unpacked modules with a container, owned by this owner, that hold or can
            // hold some of the resource; e.g. an empty tank of max 50 is listed, a module with 0/0
            // is not.
            var modules = PerFrameCache.FindModules(m => m != null && !m.IsPackedForStoring && m.Container != null && m.Ownership.GetOwner() == owner && (get(m) != 0 || getMax(m) != 0));
            if (modules.Count <= 0)
            {
                h.hoverText = "No module can store " + resourceName;
            }
            else
            {
                var sb = new StringBuilder();
                sb.AppendFormat("Modules storing {0}:\n", resourceName);
                foreach (var m in modules)
                {
                    // Each line reads name current/max, e.g. "Tank A 30/100".
                    sb.AppendFormat("{0} {1}/{2}\n", m.displayName, get(m), getMax(m));
                }
                // The header line is always appended first, so the builder has at least one
                // character to trim.
                h.hoverText = sb.ToString(0, sb.Length - 1); // remove last \n
            }
        }
	}
}
