/*
 * Watches one resource or the ship health of one owner's player data. When that value falls below
 * a threshold, it writes a log line, can store a save flag so the warning never repeats, and sends
 * an event. OnEnter validates the settings, resolves the player data and checks the save flag
 * before the first Check. With everyFrame the check repeats each update until it fires, and then
 * the action finishes. A context setting can hold the check back until the sector map panel is in
 * its ready state or an enemy ship exists.
 */
using UnityEngine;
using UnityEngine.UI;
using HutongGames.PlayMaker;
using SOLRETOR.UI;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("Reads HoverInfoData and shows it on HoverInfoUI")]
    public class PlayerDataMonitor : FsmStateAction
    {
        /// <summary>
        /// Prefix joined with itemLowDoOnceSaveKey to form the ES2 path that holds the once-only
        /// flag.
        /// </summary>
        const string SAVE_PATH = "help.txt?tag=itemLowCheckDone_";

        public enum Context
        {
            None,
            SectorMapOpenAndReady,
            EnemyShipsInScene
        }

        public enum Item
        {
            None,
            Fuel,
            Organics,
            Explosives,
            Exotics,
            Synthetics,
            Metals,
            Credits,
            ShipHealth
        }

        public enum CheckType
        {
            None,
            AbsoluteValue,
            Percentage
        }

        //Inputs

        [ObjectType(typeof(Context))]
        public FsmEnum contextCheck;

        [ObjectType(typeof(Ownership.Owner))]
        public FsmEnum owner;

        [ObjectType(typeof(Item))]
        public FsmEnum item;

        [ObjectType(typeof(CheckType))]
        public FsmEnum itemLowCheck;

        /// <summary>
        /// Read as an absolute amount for AbsoluteValue, or as a percent of the maximum for
        /// Percentage.
        /// </summary>
        public FsmFloat itemLowThreshold = 1f;
        
        public FsmString itemLowLogMessage = "Caution, hull integrity low. HP < {0}%";

        public FsmString itemLowDoOnceSaveKey;

        public FsmEvent noPlayerDataEvent;
        public FsmEvent itemLowEvent;

        public bool everyFrame;

        string savePath;
        PlayerData pd;

        public override void OnEnter()
        {
            if ((Item)item.Value == Item.None || (CheckType)itemLowCheck.Value == CheckType.None)
            {
                Finish();
                return;
            }

            pd = PerFrameCache.FindPlayerData((Ownership.Owner)owner.Value);
            if (pd == null)
            {
                Fsm.Event(noPlayerDataEvent);
                Finish();
                return;
            }

            // With a save key, a stored true flag means this warning already fired, so the action
            // ends without checking.
            if (!string.IsNullOrEmpty(itemLowDoOnceSaveKey.Value))
            {
                savePath = SAVE_PATH + itemLowDoOnceSaveKey.Value;
                if (ES2.Exists(savePath)&& ES2.Load<bool>(savePath))
                {
                    Finish();
                    return;
                }
            }
            else
            {
                // Cleared so a path from an earlier entry is not reused for saving.
                savePath = null;
            }

            Check();

            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            Check();
        }

        void Check()
        {
            if ((Context)contextCheck.Value == Context.SectorMapOpenAndReady)
            {
                GameObject obj = GameObject.FindGameObjectWithTag("Sector map panel");
                // Skips this pass while the panel is missing or its FSM is not in "State 1". With
                // everyFrame the check simply retries on the next update.
                if (obj == null || obj.GetComponent<PlayMakerFSM>().ActiveStateName != "State 1")
                {
                    return;
                }
            }
            else if ((Context)contextCheck.Value == Context.EnemyShipsInScene)
            {
                var enemy = PerFrameCache.FindShip(Ownership.Owner.Enemy);
                if (enemy == null)
                {
                    return;
                }
            }

            bool activateEvent = false;

            switch ((Item)item.Value)
            {
                case Item.Fuel: activateEvent = CheckIfResourceLow(pd.Fuel); break;
                case Item.Organics: activateEvent = CheckIfResourceLow(pd.Organics); break;
                case Item.Explosives: activateEvent = CheckIfResourceLow(pd.Explosives); break;
                case Item.Exotics: activateEvent = CheckIfResourceLow(pd.Exotics); break;
                case Item.Synthetics: activateEvent = CheckIfResourceLow(pd.Synthetics); break;
                case Item.Metals: activateEvent = CheckIfResourceLow(pd.Metals); break;
                // Credits pass 0 as the maximum, so with Percentage the threshold is 0 and only
                // negative credits count as low.
                case Item.Credits: activateEvent = CheckIfLow(pd.Credits, 0f); break;
                // Without a ship the result is false, so no event fires.
                case Item.ShipHealth: activateEvent = pd.Ship != null && CheckIfLow(pd.Ship.Health, pd.Ship.MaxHealth); break;
            }

            if (activateEvent)
            {
                if (!string.IsNullOrEmpty(itemLowLogMessage.Value))
                {
                    StarmapLogPanelUI.AddLine(StarmapLogPanelUI.MsgType.Bad, itemLowLogMessage.Value);
                }

                if (!string.IsNullOrEmpty(savePath))
                {
                    // Written before the event so that the next OnEnter with the same key exits
                    // early.
                    ES2.Save(true, savePath);
                }

                Fsm.Event(itemLowEvent);
                Finish();
            }
        }

        bool CheckIfResourceLow(PlayerResource r)
        {
            var checkType = (CheckType)itemLowCheck.Value;

            // Example: Percentage with threshold 25 and SoftMax 80 gives 80 * 25 / 100 = 20, so a
            // total of 19 is low and 20 is not.
            float threshold = checkType == CheckType.AbsoluteValue ? itemLowThreshold.Value : r.SoftMax * itemLowThreshold.Value / 100f;

            return r.Total < threshold;
        }

        bool CheckIfLow(float value, float max)
        {
            var checkType = (CheckType)itemLowCheck.Value;

            float threshold = checkType == CheckType.AbsoluteValue ? itemLowThreshold.Value : max * itemLowThreshold.Value / 100f;

            return value < threshold;
        }
    }
}
