/*
 * Shows a sector summary panel as a blocking step in a PlayMaker state. On entry it fetches or
 * creates the panel FSM from the skin prefab, fills its variables with what the player gained
 * since the sector's starting counts, hides TTY effects and sets the time scale to zero. OnUpdate
 * polls the panel FSM until it reports Finished, then fires continueEvent and finishes. OnExit
 * restores the saved effect flag and time scale and removes the panel.
 */
using HutongGames.PlayMaker;
using SOLRETOR.UI;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{

	[ActionCategory ("SOLRETOR")]
	[Tooltip ("Makes SectorSummaryPanelUI usable from PlayMaker FSM")]
	public class SectorSummaryPanel : FsmStateAction
	{
		public FsmString sectorTitle;
		public FsmInt sectorNumber;

		public FsmEvent continueEvent;

		/// <summary>
		/// Panel FSM fetched or created in OnEnter; OnUpdate reads its Finished flag, so OnEnter
		/// must have run first.
		/// </summary>
		PlayMakerFSM fsm;

		/// <summary>
		/// Saved in OnEnter before being overridden, so OnExit puts back whatever was active, e.g.
		/// a 0.5 slow-motion scale rather than 1.
		/// </summary>
		bool lastTtyEffectsVisible;
		float lastTimeScale;

		public override void Reset ()
		{
			continueEvent = null;
		}

		public override void OnEnter ()
		{
			fsm = CreateIfNeeded.Do<PlayMakerFSM>(UISkin.Instance.sectorSummaryPrefab);

			var player = PerFrameCache.FindPlayerData (Ownership.Owner.Me);
			var stats = SectorStats.Instance;

			// Without stats the panel variables keep their previous values, but the pause below
			// still happens.
			if (stats != null)
			{
				fsm.FsmVariables.GetFsmString ("sectorTitle").Value = sectorTitle.Value;
				fsm.FsmVariables.GetFsmInt ("sectorNumber").Value = sectorNumber.Value;

				// Divided by 60, so 150 becomes 2.5.
				fsm.FsmVariables.GetFsmFloat ("missionDuration").Value = stats.realTimePassed / 60f;
				// Each counter is the player's current total minus the value captured at sector
				// start, e.g. 12 ships now and 9 at start shows 3; with no player it shows 0.
				fsm.FsmVariables.GetFsmFloat ("battlesSurvivedFloat").Value = (player == null) ? 0 : player.battlesSurvived - stats.startBattlesSurvived;
				fsm.FsmVariables.GetFsmFloat ("shipsDestroyedFloat").Value = (player == null) ? 0 : player.shipsDestroyed - stats.startShipsDestroyed;
				fsm.FsmVariables.GetFsmFloat ("modulesFoundFloat").Value = (player == null) ? 0 : player.modulesFound - stats.startModulesFound;
				fsm.FsmVariables.GetFsmFloat ("planetsVisitedFloat").Value = (player == null) ? 0 : player.planetsVisited - stats.startPlanetsVisited;

				fsm.FsmVariables.GetFsmFloat ("repPointsFloat").Value = (player == null) ? 0 : player.RepPoints - stats.startRepPoints;
			}

			lastTimeScale = Time.timeScale;
			lastTtyEffectsVisible = TtyEffectControls.effectVisible;

			TtyEffectControls.effectVisible = false;

			// Unity still calls Update at time scale 0, so OnUpdate keeps polling the panel while
			// gameplay is frozen.
			Time.timeScale = 0;

		}

		public override void OnUpdate ()
		{
			if (fsm.Fsm.Finished)
			{
				Fsm.Event (continueEvent);
				Finish ();
			}
		}

		public override void OnExit ()
		{
			TtyEffectControls.effectVisible = lastTtyEffectsVisible;

			Time.timeScale = lastTimeScale;

			DestroyIfPresent.Do<PlayMakerFSM> (UISkin.Instance.sectorSummaryPrefab);
		}
	}
}
