/*
 * Scraps a module object. It credits the module's scrap yields to the chosen owner's PlayerData,
 * hands container contents back to the module's owner, disables the ModuleData and destroys the
 * object three seconds later. It sends goIsNullEvent when there is no object and cantScapEvent
 * when no PlayerData is found for the owner. Otherwise it sends successEvent.
 */
namespace SOLRETOR.PlaymakerAction
{
    using UnityEngine;
    using HutongGames.PlayMaker;
    using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

    [ActionCategory("SOLRETOR")]
    [Tooltip("Scraps module into resources")]
    public class DoScrap : FsmStateAction
    {
        [Tooltip("This GO is destroyed")]
        public FsmGameObject goToScrap;
		public Ownership.Owner resourcesGoTo;

        public FsmEvent goIsNullEvent;

        public FsmEvent successEvent;
        public FsmEvent cantScapEvent;

        public override void OnEnter()
        {
            DoIt();
            Finish();
        }

        void DoIt()
        {
            if (null == goToScrap.Value)
            {
                Fsm.Event(goIsNullEvent);
                return;
            }
            ModuleData md = goToScrap.Value.GetComponent<ModuleData>();

			// An object without a ModuleData, or a resourcesGoTo of None, grants nothing but is
			// still destroyed and still reports success.
			if ((null != md) && (Ownership.Owner.None != resourcesGoTo)) {
                // let's find player data
                PlayerData playerData = PerFrameCache.FindPlayerData(resourcesGoTo);
                if (null == playerData)
                {
                    Fsm.Event(cantScapEvent);
                    return;
                }

				// All six resource additions carry the same "module scrap" label.
				string extra = "module scrap";
                playerData.Fuel.Add(md.scrapGetFuel, extra);
                playerData.Organics.Add(md.scrapGetOrganics, extra);
                playerData.Explosives.Add(md.scrapGetExplosives, extra);
                playerData.Exotics.Add(md.scrapGetExotics, extra);
                playerData.Synthetics.Add(md.scrapGetSynthetics, extra);
                playerData.Metals.Add(md.scrapGetMetals, extra);

                ContainerModule c = md.Container;
                if (null != c)
                {
                    // Container contents go to the module's own owner, which need not be
                    // resourcesGoTo.
                    PlayerResource.RedistributeAllTo(c, md.Ownership.GetOwner());
                }
                // The ModuleData is disabled now, while the object itself stays for the three
                // seconds before destruction.
                md.enabled = false;
            }
            // kill module in three seconds, allowing activated modifier and such ot be removed cleanly
            GameObject.Destroy(goToScrap.Value, 3f);

            // Success is sent after destruction is scheduled, and Finish follows in OnEnter.
            Fsm.Event(successEvent);
        }
    }
}
