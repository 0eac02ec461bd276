/*
 * Reports the machine's hardware as a HwSpecs custom analytics event, then logs the call and
 * stores its result. The event carries the operating system, processor, system and graphics
 * memory, graphics device, current screen resolution and player UID.
 */
using HutongGames.PlayMaker;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("...")]
    public class AnalyticsEventHwSpecs : FsmStateAction
    {
        [UIHint(UIHint.Variable)]
        [ObjectType(typeof(AnalyticsResult))]
        public FsmEnum storeResult;

        public override void OnEnter()
        {
            var eventValues = new Dictionary<string, object>();
            eventValues.Add("os", SystemInfo.operatingSystem);
            eventValues.Add("sys", SystemInfo.processorType);
            // Memory sizes are sent as the integer megabyte values SystemInfo returns.
            eventValues.Add("sys_ram", SystemInfo.systemMemorySize);
            eventValues.Add("gpu", SystemInfo.graphicsDeviceName);
            eventValues.Add("gpu_ram", SystemInfo.graphicsMemorySize);
            // The resolution is sent in its string form rather than as separate width, height and
            // refresh fields.
            eventValues.Add("screen_resolution", Screen.currentResolution.ToString());
            eventValues.Add("uid", PlayerProfile.UID);
            Analytics.SetUserId(PlayerProfile.UID);

            var eventName = "HwSpecs";
            var result = Analytics.CustomEvent(eventName, eventValues);
            SolretorUtil.LogAnalyticsEvent(eventName, eventValues, result);
            storeResult.Value = result;

            Finish();
        }
    }
}
