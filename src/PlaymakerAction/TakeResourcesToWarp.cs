/*
 * Pays for a ship warp between two stars. It picks the owner's cheapest unpacked warp module that
 * can warp now, consumes that fuel rounded up, refills the module's ReadyPoints and fires success.
 * If no module qualifies it fires noUsableWarpModule, and if either star is missing it fires
 * sourceOrTargetIsNull. FindCheapestWarpModule is static and takes a Require level, so it can be
 * queried for cost without paying anything.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using HutongGames.PlayMaker;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("Use it in conjuction with warping to take fuel and energy")]
	public class TakeResourcesToWarp : FsmStateAction
	{
		/// <summary>
		/// None accepts any module, CanWarp also needs IsWorking, and CanWarpNow also needs
		/// Warp.CanWarpNow.
		/// </summary>
		public enum Require
		{
			None,
			CanWarp,
			CanWarpNow
		}

		[RequiredField]
		[ObjectType(typeof(Ownership.Owner))]
		public FsmEnum owner;
		[RequiredField]
		public FsmGameObject sourceStar;
		[RequiredField]
		public FsmGameObject targetStar;
		public FsmEvent sourceOrTargetIsNull;
		public FsmEvent noUsableWarpModule;
		public FsmEvent success;

		public override void OnEnter()
		{
			DoIt();
			Finish();
		}

		void DoIt()
		{
			GameObject srcStar = sourceStar.Value;
			GameObject tgtStar = targetStar.Value;
			if ( srcStar == null || tgtStar == null )
			{
				Fsm.Event(sourceOrTargetIsNull);
				return;
			}

			float fuelCost;
			ModuleData w = FindCheapestWarpModule((Ownership.Owner)owner.Value, srcStar.transform.position, tgtStar.transform.position, Require.CanWarpNow, out fuelCost);
			if ( w != null )
			{
				PlayerData playerData = PerFrameCache.FindPlayerData((Ownership.Owner)owner.Value);
				// Fractional costs round up, for example 12.3 consumes 13 fuel.
				playerData.Fuel.Consume(Mathf.CeilToInt(fuelCost), "warp");

				w.ReadyPoints = w.ReadyPointsPerReload;

				Fsm.Event(success);
			}
			else
			{
				Fsm.Event(noUsableWarpModule);
			}
		}


		public static ModuleData FindCheapestWarpModule(Ownership.Owner owner, Vector3 sourcePos, Vector3 targetPos, Require require, out float fuelCost)
		{
			// If no module qualifies, the method returns null and fuelCost is left at this 1e9
			// sentinel, so callers must check the module before trusting the cost.
			float fuelCostMin = 1e9f;
			ModuleData warpMdl = null;
			List<ModuleData> warpMdls = PerFrameCache.FindModules((m) =>
				m != null
				&& m.type == ModuleData.Type.Warp
				&& m.Ownership.GetOwner() == owner
				&& !m.IsPackedForStoring
			);
			foreach ( ModuleData m in warpMdls )
			{
				float cost = m.Warp.FuelCostForShipWarp(sourcePos, targetPos);
				// Cost is compared before the requirement, so a cheaper module that fails the
				// requirement never lowers the minimum. With costs 5 (not ready) and 8 (ready)
				// under CanWarpNow, 8 is chosen. The strict less-than keeps the first of equally
				// cheap modules.
				bool candidate = cost < fuelCostMin;
				if ( candidate && require == Require.CanWarp && !m.IsWorking )
				{
					candidate = false;
				}
				if ( candidate && require == Require.CanWarpNow && !m.Warp.CanWarpNow )
				{
					candidate = false;
				}
				if ( candidate )
				{
					fuelCostMin = cost;
					warpMdl = m;
				}
			}
			fuelCost = fuelCostMin;
			return warpMdl;
		}
	}
}
