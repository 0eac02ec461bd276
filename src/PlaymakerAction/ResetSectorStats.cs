/*
 * Zeroes the sector timer and records the local player's current totals as start values in
 * SectorStats, so later counts can be measured from this point.
 */
using HutongGames.PlayMaker;
using SOLRETOR.UI;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("Resets all values that SectorSummaryPanel shows")]
    public class ResetSectorStats : FsmStateAction
    {
        public override void OnEnter()
        {
            var pd = PerFrameCache.FindPlayerData(Ownership.Owner.Me);

            var ss = SectorStats.Instance;
            ss.realTimePassed = 0f;
            // Without player data, every start value becomes zero.
            ss.startDistanceTravelled = pd == null ? 0f : pd.distanceTravelled;
            ss.startBattlesSurvived = pd == null ? 0 : pd.battlesSurvived;
            ss.startShipsDestroyed = pd == null ? 0 : pd.shipsDestroyed;
            ss.startModulesFound = pd == null ? 0 : pd.modulesFound;
            ss.startPlanetsVisited = pd == null ? 0 : pd.planetsVisited;
            ss.startRepPoints = pd == null ? 0 : pd.RepPoints;

            Finish();
        }
    }
}
