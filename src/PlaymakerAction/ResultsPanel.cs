/*
 * PlayMaker state actions that drive the results screen and the calls around it. ResultsPanel gets
 * the results panel's FSM through CreateIfNeeded.Do on UISkin's resultsPrefab and copies its own
 * inputs into that FSM's variables. Health, resources, credits and reputation are first turned
 * into the change that will actually apply, given the player's current totals. It then polls until
 * that FSM finishes and forwards either finishedEvent or the event picked by the panel's
 * choiceResult. ResultsPanelUndistributed keeps the module panels in step with the current
 * selection until no modules are left. ResumeGame and ReturnFromSideQuest restore time and
 * controls, or broadcast a return event.
 */
using System;
using System.Linq;
using SOLRETOR.UI;
using UnityEngine;
using HutongGames.PlayMaker;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	/// <summary>
	/// Shows the results panel and maps its outcome back to this FSM; OnEnter must run before
	/// OnUpdate because OnUpdate reads the panel FSM that OnEnter stores.
	/// </summary>
	[ActionCategory("SOLRETOR")]
	[Tooltip("Will show ResultsPanel")]
	public class ResultsPanel : FsmStateAction
	{
		[ObjectType(typeof(Sprite))]
		public HutongGames.PlayMaker.FsmObject picture;
		public HutongGames.PlayMaker.FsmBool dontDoLargeBg;
		public HutongGames.PlayMaker.FsmString title;
		[UIHint(UIHint.TextArea)]
		public string text2;
		public HutongGames.PlayMaker.FsmString altText;

		public HutongGames.PlayMaker.FsmInt health;
		public HutongGames.PlayMaker.FsmInt fuel;

		public HutongGames.PlayMaker.FsmInt crew;
		[ArrayEditor(VariableType.GameObject)]
		public HutongGames.PlayMaker.FsmArray crewmemberPool;
		public HutongGames.PlayMaker.FsmGameObject predefinedCrewPool;

		public HutongGames.PlayMaker.FsmInt organics;
		public HutongGames.PlayMaker.FsmInt explosives;
		public HutongGames.PlayMaker.FsmInt credits;
		public HutongGames.PlayMaker.FsmInt exotics;
		public HutongGames.PlayMaker.FsmInt synthetics;
		public HutongGames.PlayMaker.FsmInt metals;
		/// <summary>
		/// When true, each resource gain is capped at that resource's SoftMax; when false only the
		/// floor of 0 applies.
		/// </summary>
		public HutongGames.PlayMaker.FsmBool fillResourcesUntilCap;

		public HutongGames.PlayMaker.FsmInt moduleCount;
		[ArrayEditor(VariableType.GameObject)]
		public HutongGames.PlayMaker.FsmArray modulePool;
		public HutongGames.PlayMaker.FsmGameObject modulePoolPrefab;
		/// <summary>
		/// Defaults to true, so module pools allow duplicates unless this is turned off.
		/// </summary>
		public HutongGames.PlayMaker.FsmBool modulePoolAllowDuplicates = new HutongGames.PlayMaker.FsmBool { Value = true };
		[Range(0, 100)]
		public HutongGames.PlayMaker.FsmFloat moduleDmgPercentMin;
		[Range(0, 100)]
		public HutongGames.PlayMaker.FsmFloat moduleDmgPercentMax;
		public HutongGames.PlayMaker.FsmBool modulePoolContainsInstances;

		public HutongGames.PlayMaker.FsmInt repPoints;

		public HutongGames.PlayMaker.FsmBool isTutorialMode;

		/// <summary>
		/// UseVariable with a null Value, so an unassigned field passes null to the panel.
		/// </summary>
		public HutongGames.PlayMaker.FsmString reasonToDisplay = new HutongGames.PlayMaker.FsmString { UseVariable = true, Value = null };

		[Tooltip("If there are no choices, then OK button is shown and finishedEvent is sent when it's clicked")]
		public HutongGames.PlayMaker.FsmEvent finishedEvent;
		[ArrayEditor(VariableType.String, "Text")]
		public HutongGames.PlayMaker.FsmArray choiceTexts;
		/// <summary>
		/// Indexed by the panel's choiceResult; an empty array selects the single-button path that
		/// sends finishedEvent.
		/// </summary>
		public HutongGames.PlayMaker.FsmEvent[] choiceEvents;

		PlayMakerFSM fsm;

		public override void OnEnter()
		{
			// The player data is dereferenced below without a null check, so a local player must
			// exist when this state is entered.
			var pd = PerFrameCache.FindPlayerData(Ownership.Owner.Me);

			fsm = CreateIfNeeded.Do<PlayMakerFSM>(SOLRETOR.UI.UISkin.Instance.resultsPrefab);

			#region Create & Set FSM variables
			fsm.FsmVariables.GetFsmObject("picture").Value = picture.Value;
			fsm.FsmVariables.GetFsmString("title").Value = title.Value;
			// A non-empty altText replaces the text-area text2.
			fsm.FsmVariables.GetFsmString("text").Value = string.IsNullOrEmpty(altText.Value) ? text2 : altText.Value;

			var ship = pd.Ship;
			// Without a ship the panel's health variable is not written and keeps whatever it
			// already holds.
			if (ship != null) {
				// Stores the health change that can really apply: with Health 80, MaxHealth 100
				// and +50 it becomes Clamp(130,0,100)-80 = 20; with -100 it becomes 0-80 = -80.
				fsm.FsmVariables.GetFsmInt("health").Value = Mathf.Clamp(ship.Health + health.Value, 0, ship.MaxHealth) - ship.Health;
			}
			var fillUntilCap = fillResourcesUntilCap.Value;
			var fuel_ = pd.Fuel.Total;
			var organics_ = pd.Organics.Total;
			var explosives_ = pd.Explosives.Total;
			var exotics_ = pd.Exotics.Total;
			var synthetics_ = pd.Synthetics.Total;
			var metals_ = pd.Metals.Total;
			// Same delta pattern for each resource: Total 30, SoftMax 50, +40 gives
			// Clamp(70,0,50)-30 = 20 when filling to cap, or 40 otherwise; a loss never takes a
			// total below 0.
			fsm.FsmVariables.GetFsmInt("fuel").Value = Mathf.Clamp(fuel_ + fuel.Value, 0, fillUntilCap ? pd.Fuel.SoftMax : int.MaxValue) - fuel_;
			fsm.FsmVariables.GetFsmInt("organics").Value = Mathf.Clamp(organics_ + organics.Value, 0, fillUntilCap ? pd.Organics.SoftMax : int.MaxValue) - organics_;
			fsm.FsmVariables.GetFsmInt("explosives").Value = Mathf.Clamp(explosives_ + explosives.Value, 0, fillUntilCap ? pd.Explosives.SoftMax : int.MaxValue) - explosives_;
			fsm.FsmVariables.GetFsmInt("exotics").Value = Mathf.Clamp(exotics_ + exotics.Value, 0, fillUntilCap ? pd.Exotics.SoftMax : int.MaxValue) - exotics_;
			fsm.FsmVariables.GetFsmInt("synthetics").Value = Mathf.Clamp(synthetics_ + synthetics.Value, 0, fillUntilCap ? pd.Synthetics.SoftMax : int.MaxValue) - synthetics_;
			fsm.FsmVariables.GetFsmInt("metals").Value = Mathf.Clamp(metals_ + metals.Value, 0, fillUntilCap ? pd.Metals.SoftMax : int.MaxValue) - metals_;
			// Credits are only floored at 0 and have no cap: 10 credits with -25 gives
			// Max(-15,0)-10 = -10.
			fsm.FsmVariables.GetFsmInt("credits").Value = Mathf.Max(pd.Credits + credits.Value, 0) - pd.Credits;

			// The crew count is passed as given, without clamping.
			fsm.FsmVariables.GetFsmInt("crew").Value = crew.Value;
			var crewmemberPool_ = fsm.FsmVariables.GetFsmArray("crewmemberPool");
			// A predefined pool object takes precedence over the inline crewmemberPool array; if
			// it has no GameObjectCollection, the pool becomes empty.
			if (!predefinedCrewPool.IsNone && predefinedCrewPool.Value != null) {
				// Let pools be instantiated as predefined lists
				var gocol = predefinedCrewPool.Value.GetComponent<GameObjectCollection>();
				if (gocol != null) {
					crewmemberPool_.Values = gocol.gameObjects;
				} else {
					crewmemberPool_.Values = new object[0];
				}
			} else {
				// No predefined pool, so the inline array's values are copied.
				crewmemberPool_.CopyValues(crewmemberPool);
			}

			fsm.FsmVariables.GetFsmInt("moduleCount").Value = moduleCount.Value;
			var modulePool_ = fsm.FsmVariables.GetFsmArray("modulePool");
			// The same precedence as the crew pool: modulePoolPrefab wins over modulePool, and an
			// empty pool results when it has no GameObjectCollection.
			if (!modulePoolPrefab.IsNone && modulePoolPrefab.Value != null) {
				// Let pools be instantiated as predefined lists
				var gocol = modulePoolPrefab.Value.GetComponent<GameObjectCollection>();
				if (gocol != null) {
					modulePool_.Values = gocol.gameObjects;
				} else {
					modulePool_.Values = new object[0];
				}
			} else {
				modulePool_.CopyValues(modulePool);	
			}
			fsm.FsmVariables.GetFsmBool("module pool contains instances").Value = modulePoolContainsInstances.Value;
			fsm.FsmVariables.GetFsmBool("module pool allow duplicates").Value = modulePoolAllowDuplicates.Value;
			fsm.FsmVariables.GetFsmFloat("module dmg percent min").Value = moduleDmgPercentMin.Value;
			fsm.FsmVariables.GetFsmFloat("module dmg percent max").Value = moduleDmgPercentMax.Value;

			// Reputation uses the same floor-at-zero delta as credits.
			fsm.FsmVariables.GetFsmInt("repPoints").Value = Mathf.Max(pd.RepPoints + repPoints.Value, 0) - pd.RepPoints;
			fsm.FsmVariables.GetFsmBool("dontDoLargeBg").Value = dontDoLargeBg.Value;

			fsm.FsmVariables.GetFsmArray("choiceTexts").Values = choiceTexts.stringValues;

			fsm.FsmVariables.GetFsmBool("tutorial mode").Value = isTutorialMode.Value;

			fsm.FsmVariables.GetFsmString("reason to display").Value = reasonToDisplay.Value;
			#endregion
		}

		public override void OnExit()
		{
			// Runs on every exit, including exits caused by choice events, and always re-enables
			// the TTY effect and time controls before the panel is removed.
			TtyEffectControls.effectVisible = true;
			TimePanelControls.ControlsDisabled = false;

			DestroyIfPresent.Do<PlayMakerFSM>(UISkin.Instance.resultsPrefab);
		}

		public override void OnUpdate()
		{
			// Polled each frame; nothing happens until the panel's own FSM reaches a finished
			// state.
			if (fsm.Fsm.Finished)
			{
				if (choiceEvents.Length == 0) {
					this.Fsm.Event(finishedEvent);
				} else {
					var res = fsm.FsmVariables.GetFsmInt("choiceResult").Value;
					// The panel's result is clamped into range: with 3 choice events, 5 maps to
					// index 2 and -1 to index 0.
					this.Fsm.Event(choiceEvents[Mathf.Clamp(res, 0, choiceEvents.Length - 1)]);
				}
				// Finishes this action after the event is sent, so the event is not sent again on
				// a later frame.
				Finish();
			}
		}
	}

	/// <summary>
	/// Runs each frame until modulesToTake is empty or the close button is clicked. Each frame it
	/// shows the data or no-module panel, the module button panel and the store button's
	/// interactable state from the current selection.
	/// </summary>
	[ActionCategory("SOLRETOR")]
	[Tooltip("TODO this should run all \"Undistributed\" state (currently \"until closed\")")]
	public class ResultsPanelUndistributed : FsmStateAction
	{

		public HutongGames.PlayMaker.FsmBool tutorialMode;
		[ObjectType(typeof(UnityEngine.UI.Button))]
		public HutongGames.PlayMaker.FsmObject closeButton;
		[ArrayEditor(VariableType.GameObject)]
		public HutongGames.PlayMaker.FsmArray modulesToTake;
		public HutongGames.PlayMaker.FsmGameObject selectedModuleGo;
		public HutongGames.PlayMaker.FsmGameObject moduleDataPanel;
		public HutongGames.PlayMaker.FsmGameObject moduleButtonsPanel;
		public HutongGames.PlayMaker.FsmGameObject noModulePanel;
		[ObjectType(typeof(UnityEngine.UI.Button))]
		public HutongGames.PlayMaker.FsmObject storeModuleButton;
		public HutongGames.PlayMaker.FsmEvent done;

		UnityEngine.UI.Button _closeButton;
		/// <summary>
		/// Latches to true once any module is selected and is reset only in OnEnter, so the data
		/// panel stays visible after deselection while the button panel hides.
		/// </summary>
		bool shouldShowData;

		public override void OnEnter()
		{
			_closeButton = closeButton.Value as UnityEngine.UI.Button;
			_closeButton.gameObject.SetActive(!tutorialMode.Value);
			// Added here and removed in OnExit; each entry adds one handler and each exit removes
			// it again.
			_closeButton.onClick.AddListener(CloseClickedHandler);
			selectedModuleGo.Value = null;
			moduleDataPanel.Value.SetActive(false);
			noModulePanel.Value.SetActive(true);
			shouldShowData = false;
			// Runs the check at once, so an already empty modulesToTake ends the state on entry.
			DoIt();
		}

		public override void OnExit()
		{
			_closeButton.onClick.RemoveListener(CloseClickedHandler);
		}

		public override void OnUpdate()
		{
			DoIt();
		}

		void DoIt()
		{
			var allDistributed = modulesToTake.Values.Length <= 0;
			// Done does not return from this method, so the panel updates below still run in that
			// call.
			if (allDistributed) Done();

			if (selectedModuleGo.Value != null) shouldShowData = true;
			if (moduleDataPanel.Value.activeSelf != shouldShowData) moduleDataPanel.Value.SetActive(shouldShowData);
			if (noModulePanel.Value.activeSelf != !shouldShowData) noModulePanel.Value.SetActive(!shouldShowData);
			var anySelected = selectedModuleGo.Value != null;
			if (moduleButtonsPanel.Value.activeSelf != anySelected) moduleButtonsPanel.Value.SetActive(anySelected);

			var btn = storeModuleButton.Value as UnityEngine.UI.Button;
			// Storing needs free storage for the local player and a selected module that is not a
			// storage container; the selected object is assumed to carry ModuleData.
			var canStore = CheckStorage.HasRoom(Ownership.Owner.Me)
				&& selectedModuleGo.Value != null
				&& selectedModuleGo.Value.GetComponent<ModuleData>().type != ModuleData.Type.StorageContainer;

			// Writes only on change, so the button's state is not reassigned every frame.
			if (btn.interactable != canStore) btn.interactable = canStore;
		}

		void CloseClickedHandler()
		{
			Done();
		}

		/// <summary>
		/// Sends done before Finish; both the close button and an empty module list end here.
		/// </summary>
		void Done()
		{
			Fsm.Event(done);
			Finish();
		}
	}

	/// <summary>
	/// Restores what StopGame paused, using the values StopGame stored when they are supplied.
	/// </summary>
	[ActionCategory("SOLRETOR")]
	[Tooltip("Call to resume all aspects of the game that were stopped by StopGame action")]
	public class ResumeGame : FsmStateAction
	{
		[Tooltip("Take this from StopGame action (if not given then assuming lastTimeScale=1)")]
		public HutongGames.PlayMaker.FsmFloat lastTimeScale;
		public HutongGames.PlayMaker.FsmBool lastTimeControlsDisabled;

		public override void OnEnter()
		{
			// When the earlier controls-disabled flag is given, the TTY effect is shown only if
			// controls were enabled. Without the flag, both are reset to visible and enabled.
			if (!lastTimeControlsDisabled.IsNone) {
				TtyEffectControls.effectVisible = !lastTimeControlsDisabled.Value;
				TimePanelControls.ControlsDisabled = lastTimeControlsDisabled.Value;
			} else {
				TtyEffectControls.effectVisible = true;
				TimePanelControls.ControlsDisabled = false;
			}

			// Without a stored scale, only a paused or negative timeScale is reset to 1; any
			// positive scale is left as it is.
			if (!lastTimeScale.IsNone) {
				Time.timeScale = lastTimeScale.Value;
			} else if (Time.timeScale <= 0f) {
				Time.timeScale = 1f;
			}

			Finish();
		}

	}

	[ActionCategory("SOLRETOR")]
	[Tooltip("Call to return from side quest. When the POI contained other stuff too, like shop, then that will happen")]
	public class ReturnFromSideQuest : FsmStateAction
	{

		/// <summary>
		/// These flags choose whether the broadcast is sent on entry, on exit, or both; with both
		/// set it is sent twice.
		/// </summary>
		public bool onExit = false;
		public bool onEnter = true;

		public override void OnEnter()
		{
			if (onEnter) { Resume(); }
		}

		public override void OnExit()
		{
			if (onExit) { Resume(); }
		}

		void Resume()
		{
			// Broadcasts the event by name to every FSM except this one.
			var et = new HutongGames.PlayMaker.FsmEventTarget();
			et.excludeSelf = true;
			et.target = HutongGames.PlayMaker.FsmEventTarget.EventTarget.BroadcastAll;
			Fsm.Event(et, "return from side quest FSM");
		}
	}
}
