// Job 15, sector statistics and analytics: the baselines taken when a sector starts, its summary and the four analytics events.
using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker;
using SOLRETOR.PlaymakerAction;
using SOLRETOR.UI;
using StandIns;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;
using Op = SOLRETOR.PlaymakerAction.UpdatePlayerData.Operation;
using Owner = SOLRETOR.Ownership.Owner;

namespace SOLRETOR.Tests {
	/// <summary>
	/// xUnit builds a new instance for each fact, so every test starts from the constructor's fresh
	/// summary panel, skin, stats object and player data.
	/// </summary>
	public class SectorStatsTests : GameTest {
		readonly PlayerData player;
		readonly SectorStats stats;

		public SectorStatsTests() {
			var panel = new GameObject("Sector summary") { tag = "Sector summary" };
			// The panel's machine holds the variables the summary action fills: the title, the
			// number and the float counters. Its close event leaves Open, and the first test sends
			// it so the sector can go on.
			FsmBuilder.Add(panel, "Summary").State("Open").State("Closed").Transition("Open", "close", "Closed")
				.Variable(new FsmString("sectorTitle")).Variable(new FsmInt("sectorNumber")).Variable(new FsmFloat("missionDuration"))
				.Variable(new FsmFloat("battlesSurvivedFloat")).Variable(new FsmFloat("shipsDestroyedFloat")).Variable(new FsmFloat("modulesFoundFloat"))
				.Variable(new FsmFloat("planetsVisitedFloat")).Variable(new FsmFloat("repPointsFloat"));
			Host.MakeAsset(panel);
			new GameObject("UI skin").AddComponent<UISkin>().sectorSummaryPrefab = panel.GetComponent<PlayMakerFSM>();
			// Stats and player data carry the tags the actions look them up by; the second test
			// destroys both to show the zero and missing cases.
			stats = new GameObject("Sector stats") { tag = "Sector stats" }.AddComponent<SectorStats>();
			player = new GameObject("Player data") { tag = "PlayerData" }.AddComponent<PlayerData>();
			player.Ownership.SetOwner(Owner.Me);
		}

		static PlayMakerFSM Summary() {
			var go = GameObject.FindGameObjectWithTag("Sector summary");
			return go == null ? null : go.GetComponent<PlayMakerFSM>();
		}

		/// <summary>
		/// Throws when nothing is tagged as the summary, because Summary then returns null.
		/// </summary>
		static float Shown(string name) { return Summary().FsmVariables.GetFsmFloat(name).Value; }

		static PlayMakerFSM Run(FsmStateAction action) { return Run(new string[0], action); }

		/// <summary>
		/// Single throws if the event went out zero times or more than once, so every use also
		/// checks that the event was sent exactly once.
		/// </summary>
		static IDictionary<string, object> Sent(string name) { return Host.AnalyticsEvents.Single(e => e.Key == name).Value; }

		/// <summary>
		/// Takes alternating keys and values. Apart from them the event may hold only the profile's
		/// uid, so seven pairs mean exactly eight entries.
		/// </summary>
		static void Expect(IDictionary<string, object> sent, params object[] keysAndValues) {
			for (int i = 0; i < keysAndValues.Length; i += 2) Assert.Equal(keysAndValues[i + 1], sent[(string)keysAndValues[i]]);
			Assert.Equal(PlayerProfile.UID, sent["uid"]);
			Assert.Equal(keysAndValues.Length / 2 + 1, sent.Count);
		}

		[Fact]
		public void TheSummaryAndTheCompletedEventShowTheGainsOfASectorWithKills() {
			// These counts become the baselines when the sector starts, so the summary shows only
			// the later gains: ships go from 7 to 9, battles from 4 to 5, planets from 5 to 6 and
			// reputation from 10 to 13, while modules stay at 2.
			player.battlesSurvived = 4; player.shipsDestroyed = 7; player.modulesFound = 2; player.planetsVisited = 5; player.RepPoints = 10;
			var result = new FsmEnum("result");
			// Start resets the stats. Won adds one battle, three reputation and one planet, then
			// moves straight on to the summary. The panel's continue event leads to the completed
			// event.
			var sector = FsmBuilder.Add(new GameObject("Sector"), "Sector")
				.State("Start", new ResetSectorStats()).State("Fight")
				.State("Won", new UpdatePlayerData { onEnter = true, incrementBattlesSurvived = true, repPointsOp = Op.AddValue, repPointsValue = 3 },
					new UpdatePlayerDataItem { item = GetPlayerDataItem.Item.PlanetsVisited, operation = Op.IncrementByOne })
				.State("Summary", new SectorSummaryPanel { sectorTitle = "Orion", sectorNumber = 2, continueEvent = FsmEvent.GetFsmEvent("continue") })
				.State("Completed", new AnalyticsEventSectorCompleted { sectorNumber = 2, storeResult = result })
				.Transition("Start", "FINISHED", "Fight").Transition("Fight", "won", "Won").Transition("Won", "FINISHED", "Summary")
				.Transition("Summary", "continue", "Completed").Variable(result);
			// Each step here counts one second: the 30 steps here and the 60 before the win make
			// the 90 seconds that the summary shows as 1.5 minutes.
			Host.Step(30, 1f);
			// Two enemy ships brought to 0 health count as destroyed.
			for (int i = 0; i < 2; i++) {
				var enemy = new GameObject("Enemy") { tag = "IntViewShip" }.AddComponent<Ship>();
				enemy.Ownership.SetOwner(Owner.Enemy);
				enemy.Health = 0;
			}
			Host.Step(60, 1f);
			sector.SendEvent("won");

			Assert.Equal(9, player.shipsDestroyed);
			Assert.Equal("Orion", Summary().FsmVariables.GetFsmString("sectorTitle").Value);
			Assert.Equal(2, Summary().FsmVariables.GetFsmInt("sectorNumber").Value);
			// The duration is shown in minutes (90 / 60 = 1.5), and each counter as its gain over
			// the baseline, as a float.
			Assert.Equal(new[] { 1.5f, 1, 2, 0, 1, 3 }, new[] { "missionDuration", "battlesSurvivedFloat", "shipsDestroyedFloat", "modulesFoundFloat", "planetsVisitedFloat", "repPointsFloat" }.Select(Shown));
			// The open summary pauses the game.
			Assert.Equal(0f, Time.timeScale);

			// The clock keeps running while the game is paused: these two steps add the 2 seconds
			// that turn the shown 90 into the event's 92.
			Host.Step(1, 1f);
			Summary().SendEvent("close");
			Host.Step(1, 1f);
			// Closing the panel fires the continue event, which moves the sector to Completed and
			// sets time back to normal.
			Assert.Equal("Completed", sector.ActiveStateName);
			Assert.Equal(1f, Time.timeScale);
			// The event gives the duration in seconds rather than minutes, and the reputation gain
			// under fate_points.
			Expect(Sent("SectorCompleted"), "sector_number", 2, "mission_duration", 92f, "battles_survived", 1, "ships_destroyed", 2,
				"modules_found", 0, "planets_visited", 1, "fate_points", 3);
			Assert.Equal(AnalyticsResult.Ok, result.Value);
			// Sending the event also sets the analytics user id to the profile's uid.
			Assert.Equal(PlayerProfile.UID, Host.AnalyticsUserId);
		}

		[Fact]
		public void WithoutPlayerDataOrStatsTheCountersAreZero() {
			// If player data were present, these baselines would give a gain of 8 - 5 = 3 ships.
			stats.startShipsDestroyed = stats.startRepPoints = 5;
			stats.realTimePassed = 120f;
			player.shipsDestroyed = 8;
			// DestroyImmediate removes the player at once, so the actions below find no tagged
			// player data.
			Object.DestroyImmediate(player.gameObject);
			Run(new SectorSummaryPanel { sectorTitle = "Vega" });
			// 120 seconds are shown as 120 / 60 = 2 minutes.
			Assert.Equal(2f, Shown("missionDuration"));
			// Without player data the gain is 0, not 3.
			Assert.Equal(0f, Shown("shipsDestroyedFloat"));
			Run(new AnalyticsEventSectorCompleted { sectorNumber = 3 });
			// By the time the event is sent, one frame of 1/60 s has been added to the clock.
			Expect(Sent("SectorCompleted"), "sector_number", 3, "mission_duration", 120f + 1f / 60, "battles_survived", 0, "ships_destroyed", 0,
				"modules_found", 0, "planets_visited", 0, "fate_points", 0);
			Run(new ResetSectorStats());
			// The clock restarts (one frame since) and the baselines become 0.
			Assert.Equal(new[] { 1f / 60, 0, 0 }, new[] { stats.realTimePassed, stats.startShipsDestroyed, stats.startRepPoints });

			// No stats at all: the panel keeps its own values and the event has no duration.
			Object.DestroyImmediate(Summary().gameObject);
			Object.DestroyImmediate(stats.gameObject);
			// Clearing the log leaves only the next event for Sent; otherwise its Single would see
			// two SectorCompleted entries.
			Host.AnalyticsEvents.Clear();
			Run(new SectorSummaryPanel { sectorTitle = "Lyra" });
			// The title keeps the FsmString's empty default instead of Lyra.
			Assert.Equal("", Summary().FsmVariables.GetFsmString("sectorTitle").Value);
			Run(new AnalyticsEventSectorCompleted { sectorNumber = 4 });
			// The duration key is still sent, with the value 0.
			Assert.Equal(0f, Sent("SectorCompleted")["mission_duration"]);
		}

		[Fact]
		public void SectorStatsSaveTheirTimeAndBaselines() {
			stats.realTimePassed = 75.5f;
			stats.startDistanceTravelled = 12.5f;
			stats.startBattlesSurvived = 1; stats.startShipsDestroyed = 2; stats.startModulesFound = 3; stats.startPlanetsVisited = 4; stats.startRepPoints = 5;
			// Save reports success for this key.
			Assert.True(stats.Save("sector stats"));
			// A fresh component on another object shows that the values come from the saved data
			// and not from the first component.
			var loaded = new GameObject("Loaded").AddComponent<SectorStats>();
			loaded.Load("sector stats", null);
			// The array is inferred as float[], so the integer baselines are compared as floats.
			Assert.Equal(new[] { 75.5f, 12.5f, 1, 2, 3, 4, 5 }, new[] { loaded.realTimePassed, loaded.startDistanceTravelled, loaded.startBattlesSurvived,
				loaded.startShipsDestroyed, loaded.startModulesFound, loaded.startPlanetsVisited, loaded.startRepPoints });
		}

		// Each action sends its event once (the log after it sends nothing) and keeps the answer.
		[Fact]
		public void TheGameEventsAreSentOnceWithTheirValues() {
			var result = new FsmEnum();
			// The captain is reported by its GameObject name and a null mothership as "none";
			// storeResult receives the analytics answer.
			Run(new AnalyticsEventGameStarted {
				startingSectorNumber = 1, completedSectorCount = 2, prevRunFate = 3, sectorFate = 4, firstRunFate = 5,
				chosenCaptain = new GameObject("Captain Vex"), chosenMothership = null, storeResult = result
			});
			Expect(Sent("GameStarted"), "starting_sector_number", 1, "completed_sector_count", 2, "prev_run_fate", 3, "sector_fate", 4,
				"first_run_fate", 5, "chosen_captain_prefab", "Captain Vex", "chosen_mothership_prefab", "none");
			Assert.Equal(AnalyticsResult.Ok, result.Value);

			// The result enum is sent as its name.
			Run(new AnalyticsEventGameEnded { gameResult = AnalyticsEventGameEnded.GameResult.GameOver });
			Expect(Sent("GameEnded"), "result", "GameOver");

			Run(new AnalyticsEventHwSpecs());
			// The hardware values come straight from SystemInfo and Screen, and the resolution is
			// sent as its ToString text.
			Expect(Sent("HwSpecs"), "os", SystemInfo.operatingSystem, "sys", SystemInfo.processorType, "sys_ram", SystemInfo.systemMemorySize,
				"gpu", SystemInfo.graphicsDeviceName, "gpu_ram", SystemInfo.graphicsMemorySize, "screen_resolution", Screen.currentResolution.ToString());
			// Three entries for three actions, so no action sent an extra event under another
			// name.
			Assert.Equal(3, Host.AnalyticsEvents.Count);
			Assert.Equal(PlayerProfile.UID, Host.AnalyticsUserId);
		}
	}
}
