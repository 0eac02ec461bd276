/*
 * Each update, shows warp information for a jump between two stars for one owner. It fills in
 * radar range and stealth detection (current against maximum), fuel cost and jumps remaining, the
 * warp module's name, why warping is blocked, the module's charge bar, and the warp button's
 * interactable state. Checks run in order: missing star, same star, no warp-map edge, a module
 * usable right now, then any warp module at all with a diagnosis of what stops it. The rounded-up
 * fuel cost goes to storeFuelCost. The action never finishes on its own.
 */
using System;
using HutongGames.PlayMaker;
using static SOLRETOR.Ownership;
using QuikGraph;
using SOLRETOR.Space;
using UnityEngine;
using UnityEngine.UI;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;


namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("...")]
	public class ShowSectorTravelInfo : FsmStateAction {
		
		[ObjectType(typeof(Owner))]
		public FsmEnum owner;
		[RequiredField]
		public FsmGameObject sourceStar;
		[RequiredField]
		public FsmGameObject targetStar;
		[ObjectType(typeof(Text))]
		public FsmObject distAndCostText;
		[ObjectType(typeof(Text))]
		public FsmObject warpText;
		[ObjectType(typeof(Text))]
		public FsmObject whyCantUseText;
		public FsmGameObject cantUseVisualizer;
		[ObjectType(typeof(Text))]
		public FsmObject sectorRadarRange;
		[ObjectType(typeof(Text))]
		public FsmObject stealthDetectionLevel;
		public FsmGameObject loadBarGroup;
		[ObjectType(typeof(Image))]
		public FsmObject loadBarFilledImage;
		[ObjectType(typeof(Text))]
		public FsmObject loadBarText;
		
		[UIHint(UIHint.Variable)]
		public FsmInt storeFuelCost;
		[Tooltip("isInteractable for this button is updated based on whether warp can be used or not. Can be null")]
		[ObjectType(typeof(Button))]
		public FsmObject warpButton;
		
		public override void OnEnter() 
		{
			this.DoIt();
		}
		
		public override void OnUpdate()
		{
			this.DoIt();
		}
		
		private void DoIt()
		{
			var ws = WorldRules.Instance;
			var owner = (Owner) this.owner.Value;
			var sourceStarv = this.sourceStar.Value;
			var targetStarv = this.targetStar.Value;
			var playerData = PerFrameCache.FindPlayerData(owner);
			
			var sectorRadarRange = this.sectorRadarRange.Value as Text;
			if (sectorRadarRange != null) {
				var cur = playerData.CurrentSectorRadarRange;
				var max = playerData.SectorRadarRange;
				// Shows one number when current and maximum match approximately, otherwise
				// "current (max maximum)".
				sectorRadarRange.text = Mathf.Approximately(cur, max) 
					? max.ToString() 
					: string.Format("{0} (max {1})", cur, max);
			}
			
			var stealthDetectionLevel = this.stealthDetectionLevel.Value as Text;
			if (stealthDetectionLevel != null) {
				var cur = playerData.CurrentStarmapStealthDetectionLevel;
				var max = playerData.StarmapStealthDetectionLevel;
				stealthDetectionLevel.text = Mathf.Approximately(cur, max) 
					? max.ToString() 
					: string.Format("{0} (max {1})", cur, max);
			}
			
			if (sourceStarv == null || targetStarv == null) {
				// While the left mouse button is held, the previous display is kept instead of
				// being cleared.
				if (!Input.GetMouseButton(0)) {
					this.UpdateUI(String.Empty, string.Empty, "no destination selected", false);
					this.storeFuelCost.Value = 0;
					this.UpdateWarpLoadBar(null);
				}
				return;
			}
			
			if (sourceStarv == targetStarv) {
				this.UpdateUI(String.Empty, string.Empty, "too close", false);
				this.storeFuelCost.Value = 0;
				this.UpdateWarpLoadBar(null);
				return;
			}
			
			
			var reachable = true;
			var worldRules = WorldRules.Instance;
			// Without world rules or a warp map, every pair counts as reachable; otherwise the map
			// must contain an edge from source to target.
			if (worldRules != null && worldRules.warpMap != null) {
				reachable = worldRules.warpMap.ContainsEdge(sourceStarv, targetStarv);
			}
			
			if (!reachable) {
				this.UpdateUI(String.Empty, string.Empty, "not reachable", false);
				this.storeFuelCost.Value = 0;
				this.UpdateWarpLoadBar(null);
				return;
			}
			
			var pos0 = sourceStarv.transform.position;
			var pos1 = targetStarv.transform.position;
			
			ModuleData cheapest = null;
			string cost = null;
			string err = null;
			float min;
			// The first search accepts only modules that can warp right now; min receives that
			// module's fuel cost.
			var worksNow = TakeResourcesToWarp.FindCheapestWarpModule(
				owner, pos0, pos1, TakeResourcesToWarp.Require.CanWarpNow, out min);
			
			if (worksNow != null) {
				cheapest = worksNow;
				// The cost is rounded up and the jumps rounded down: fuel 95 at cost 19.2 shows
				// "20" and 4 jumps.
				cost = string.Format("{0:0} (max {1:0} jumps remaining)", 
				                     Mathf.CeilToInt(min),
				                     Mathf.FloorToInt(playerData.Fuel.Total / min));
				
				if (loadBarGroup.Value != null) {
					this.UpdateWarpLoadBar(worksNow);
				}
				
			} else {
				var worksAtAll = TakeResourcesToWarp.FindCheapestWarpModule(
					owner, pos0, pos1, TakeResourcesToWarp.Require.None, out min);
				
				if (worksAtAll != null) {
					cheapest = worksAtAll;
					cost = string.Format("{0:0} (max {1:0} jumps remaining)", 
					                     Mathf.CeilToInt(min),
					                     Mathf.FloorToInt(playerData.Fuel.Total / min));
					
					// A non-null err, even an empty one, blocks warping. In this branch the chain
					// below always sets a reason, checked in this priority order.
					err = string.Empty;
					
					if (!cheapest.Healthy) {
						err = "warp is broken";
					} else if (!cheapest.EnoughOps) {
						err = "warp has no operators";
					} else if (!cheapest.IsPowered) {
						err = "warp is not powered";
					} else if (cheapest.Warp.LastIsJammedByEnemy)  {
						err = "warp charging slowed by enemy";
					} else if (!cheapest.IsReadyToUse) {
						err = "warp not loaded yet";
					} else {
						err = "warp has other issues";
					}
				} else {
					cost = String.Empty;
					err = "no functional warp module";
				}
				
				if (loadBarGroup.Value != null) {
					this.UpdateWarpLoadBar(worksAtAll);
				}
			}
			
			// Missing player data counts as enough fuel. Otherwise the fuel total is compared with
			// the unrounded cost.
			var haveEnoughFuelToWarp = playerData == null || playerData.Fuel.Total >= min;
			var tooMuchResourceOnBoard = playerData != null && playerData.HasResourceSurplus;
			
			pos0.z = 0;
			pos1.z = 0;
			
			// A resource surplus replaces any earlier reason, because it is checked last.
			if (tooMuchResourceOnBoard) {
				err = "dump some resources first!";
			}
			
			// Warping is allowed only from the first branch, with enough fuel and no surplus.
			var cantWarp = err != null 
				|| !haveEnoughFuelToWarp 
				|| cheapest == null
				|| tooMuchResourceOnBoard;
			
			// The fuel line turns red when the fuel total is below the cost.
			this.UpdateUI(
				haveEnoughFuelToWarp
					? "Fuel cost: " + cost
					: "<color=red>Fuel cost: " + cost + "</color>",
				cheapest != null 
					? cheapest.displayName
					: String.Empty, 
				err != null ? err : string.Empty,
				!cantWarp);
			
			// The rounded-up cost is stored even when warping is blocked.
			this.storeFuelCost.Value = Mathf.CeilToInt(min);
		}
		
		private void UpdateWarpLoadBar(ModuleData cheapestWorkingWarp)
		{
			// Callers check loadBarGroup for null before passing a module, because this branch
			// uses it without a check; a null module only hides the group.
			if (cheapestWorkingWarp != null) {
				var loadBarGroup = this.loadBarGroup.Value;
				if (!loadBarGroup.activeSelf) {
					loadBarGroup.SetActive(true);
				}
				
				var readyPts = cheapestWorkingWarp.ReadyPoints;
				var readyPtsPerReload = cheapestWorkingWarp.ReadyPointsPerReload;
				var curOps = cheapestWorkingWarp.CurrentOpsSkillSum;
				var filledImage = this.loadBarFilledImage.Value as Image;
				if (filledImage != null) {
					// The bar fills as ReadyPoints count down, reaching full at the same point the
					// text switches to "Ready".
					filledImage.fillAmount = 1 - readyPts / readyPtsPerReload;
				}
				var text = this.loadBarText.Value as Text;
				if (text != null) {
					if (readyPts <= 0) {
						text.text = "Ready";
					} else if (curOps <= 0) {
						text.text = string.Format(
							"Not loading, no operators");
					} else {
						// Remaining time is the remaining ready points divided by the operators'
						// summed skill.
						text.text = string.Format(
							"Time left: {0:0.0}s", 
							readyPts / curOps);
					}
				}
			} else if (this.loadBarGroup.Value != null && this.loadBarGroup.Value.activeSelf) {
				this.loadBarGroup.Value.SetActive(false);
			}
		}
		
		private void UpdateUI(string distAndCostTxt, string warpTxt, string whyCantUseTxt, bool warpButtonInteractable)
		{
			var distAndCostTextV = this.distAndCostText.Value as Text;
			
			// The cost line's object is hidden while its text is empty; warpText is used without a
			// null check, while the reason text, visualizer and button are optional.
			var wantActive = !string.IsNullOrEmpty(distAndCostTxt);
			if (distAndCostTextV.gameObject.activeSelf != wantActive) {
				distAndCostTextV.gameObject.SetActive(wantActive);
			}
			
			(this.distAndCostText.Value as Text).text = distAndCostTxt;
			
			(this.warpText.Value as Text).text = warpTxt;
			if (this.whyCantUseText.Value != null) {
				(this.whyCantUseText.Value as Text).text = whyCantUseTxt;
			}
			
			if (this.cantUseVisualizer.Value != null) {
				this.cantUseVisualizer.Value.SetActive(!string.IsNullOrEmpty(whyCantUseTxt));
			}
			
			var btn = this.warpButton.Value as Button;
			if (btn != null) {
				btn.interactable = warpButtonInteractable;
			}
		}
	}
}
