/*
 * Sends a GameEnded custom analytics event carrying the game result and player UID, logs it, and
 * stores Unity's AnalyticsResult in a variable.
 */
using HutongGames.PlayMaker;
using System.Collections.Generic;
using UnityEngine.Analytics;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("...")]
    public class AnalyticsEventGameEnded : FsmStateAction
    {
        public enum GameResult
        {
            /// <summary>
            /// Numbering starts at 1, so GameOver is 2.
            /// </summary>
            Victory = 1,
            GameOver
        }

        [ObjectType(typeof(GameResult))]
        public FsmEnum gameResult;

        [UIHint(UIHint.Variable)]
        [ObjectType(typeof(UnityEngine.Analytics.AnalyticsResult))]
        public FsmEnum storeResult;

        public override void OnEnter()
        {
            var eventValues = new Dictionary<string, object>();

            // The enum's name, such as Victory, is sent rather than its number.
            eventValues.Add("result", gameResult.Value.ToString());
            eventValues.Add("uid", PlayerProfile.UID);
            Analytics.SetUserId(PlayerProfile.UID);

            var eventName = "GameEnded";
            var result = Analytics.CustomEvent(eventName, eventValues);
            SolretorUtil.LogAnalyticsEvent(eventName, eventValues, result);
            storeResult.Value = result;

            Finish();
        }
    }
}
