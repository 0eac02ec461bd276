/*
 * Sends a SectorCompleted custom analytics event with per-sector figures. Each counter is the
 * local player's current total minus the value SectorStats recorded at sector start. Missing data
 * turns the figures into zeros instead of failing. The result is logged and stored.
 */
using HutongGames.PlayMaker;
using System.Collections.Generic;
using UnityEngine.Analytics;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("...")]
    public class AnalyticsEventSectorCompleted : FsmStateAction
    {
        public FsmInt sectorNumber;

        [UIHint(UIHint.Variable)]
        [ObjectType(typeof(UnityEngine.Analytics.AnalyticsResult))]
        public FsmEnum storeResult;

        public override void OnEnter()
        {
            var playerData = PerFrameCache.FindPlayerData(Ownership.Owner.Me);
            var sectorStats = SectorStats.Instance;

            // If either the local player's data or the sector stats are absent, every difference
            // below falls back to 0, so neither object is dereferenced when null.
            var dataMissing = playerData == null || sectorStats == null;

            // Duration needs only SectorStats, so it is still reported when the player data alone
            // is missing.
            var missionDuration = sectorStats == null ? 0f : sectorStats.realTimePassed;
            // For example, 12 battles survived now and 9 at sector start give 3.
            var battlesSurvived = dataMissing ? 0 : playerData.battlesSurvived - sectorStats.startBattlesSurvived;
            var shipsDestroyed = dataMissing ? 0 : playerData.shipsDestroyed - sectorStats.startShipsDestroyed;
            var modulesFound = dataMissing ? 0 : playerData.modulesFound - sectorStats.startModulesFound;
            var planetsVisited = dataMissing ? 0 : playerData.planetsVisited - sectorStats.startPlanetsVisited;
            // The fate_points figure is derived from RepPoints.
            var fatePoints = dataMissing ? 0 : playerData.RepPoints - sectorStats.startRepPoints;

            var eventValues = new Dictionary<string, object>();

            eventValues.Add("sector_number", sectorNumber.Value);
            eventValues.Add("mission_duration", missionDuration);
            eventValues.Add("battles_survived", battlesSurvived);
            eventValues.Add("ships_destroyed", shipsDestroyed);
            eventValues.Add("modules_found", modulesFound);
            eventValues.Add("planets_visited", planetsVisited);
            eventValues.Add("fate_points", fatePoints);

            eventValues.Add("uid", PlayerProfile.UID);
            Analytics.SetUserId(PlayerProfile.UID);

            var eventName = "SectorCompleted";
            var result = Analytics.CustomEvent(eventName, eventValues);
            SolretorUtil.LogAnalyticsEvent(eventName, eventValues, result);
            storeResult.Value = result;

            Finish();
        }
    }
}
