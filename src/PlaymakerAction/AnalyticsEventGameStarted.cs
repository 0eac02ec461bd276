/*
 * Sends a GameStarted custom analytics event describing how a run begins. It carries the starting
 * sector, the completed sector count, three fate values, the names of the chosen captain and
 * mothership objects, and the player UID. The call's result is logged and stored in a variable.
 */
using HutongGames.PlayMaker;
using System.Collections.Generic;
using UnityEngine.Analytics;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("...")]
    public class AnalyticsEventGameStarted : FsmStateAction
    {
        public FsmInt startingSectorNumber;
        public FsmInt completedSectorCount;

        #region Taken From Game Over

        public FsmInt prevRunFate;
        public FsmInt sectorFate;
        public FsmInt firstRunFate;
        public FsmGameObject chosenCaptain;
        [CheckForComponent(typeof(Ship))]
        public FsmGameObject chosenMothership;

        #endregion

        [UIHint(UIHint.Variable)]
        [ObjectType(typeof(UnityEngine.Analytics.AnalyticsResult))]
        public FsmEnum storeResult;

        public override void OnEnter()
        {
            var eventValues = new Dictionary<string, object>();

            eventValues.Add("starting_sector_number", startingSectorNumber.Value);
            eventValues.Add("completed_sector_count", completedSectorCount.Value);
            eventValues.Add("prev_run_fate", prevRunFate.Value);
            eventValues.Add("sector_fate", sectorFate.Value);
            eventValues.Add("first_run_fate", firstRunFate.Value);

            // A missing captain or mothership is sent as the string "none" instead of dropping the
            // key, so every event carries the same keys.
            var captainName = "none";
            if (chosenCaptain.Value != null)
                captainName = chosenCaptain.Value.name;
            eventValues.Add("chosen_captain_prefab", captainName);

            var mothershipName = "none";
            if (chosenMothership.Value != null)
                mothershipName = chosenMothership.Value.name;
            eventValues.Add("chosen_mothership_prefab", mothershipName);

            eventValues.Add("uid", PlayerProfile.UID);
            // The user id is set on Analytics just before sending, in addition to being included
            // in the payload.
            Analytics.SetUserId(PlayerProfile.UID);

            var eventName = "GameStarted";
            var result = Analytics.CustomEvent(eventName, eventValues);
            SolretorUtil.LogAnalyticsEvent(eventName, eventValues, result);
            storeResult.Value = result;

            Finish();
        }
    }
}
