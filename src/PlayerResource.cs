/*
 * One player resource, made up of the units stored across matching container modules plus an
 * optional Surplus that didn't fit. It holds no stock itself: a module filter and delegates that
 * read, cap, write, add one and take one on a ContainerModule field do the work through
 * ContainerModule.Sum and GiveOrTake. Add fills containers and parks any remainder in Surplus.
 * Consume empties Surplus first, then containers. changeReasons gathers a label per change until
 * PruneChangeReasons trims it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SOLRETOR
{
	/// <summary>
	/// Fuel, organics, metals.
	/// </summary>
	public class PlayerResource
	{
		public string Name { get; protected set; }

		public int Surplus { get; protected set; }

		/// <summary>
		/// Recomputed by scanning matching modules on every read.
		/// </summary>
		public int SoftMax { get { return ContainerModule.Sum(filter, getMax); } }
		public int InContainers { get { return ContainerModule.Sum(filter, get); } }
		public int Total { get { return InContainers + Surplus; } } // get + Surplus, not SoftMax + Surplus, because player might have found better containers, etc.

		/// <summary>Remainder, after subtracting Total from SoftMax.</summary>
		public int FreeSpace { get { return Mathf.Max(0, SoftMax - Total); } }

		public bool TrackSurplus
		{
			get { return trackSurplus; }
			// Turning tracking off discards the current surplus.
			set { trackSurplus = value; if (!value) Surplus = 0; }
		}

		public List<string> changeReasons = new List<string>();

		/// <summary>
		/// Set once by the constructor; they select modules and the ContainerModule field this
		/// resource lives in.
		/// </summary>
		Predicate<ModuleData> filter;
		Func<ContainerModule, int> get;
		Func<ContainerModule, int> getMax;
		Action<ContainerModule, int> set;
		Func<ContainerModule, bool> addOne;
		Func<ContainerModule, bool> takeOne;
		bool trackSurplus = true;

		public PlayerResource(string name,
			Predicate<ModuleData> filter,
			Func<ContainerModule, int> get,
			Func<ContainerModule, int> getMax,
			Action<ContainerModule, int> set,
			Func<ContainerModule, bool> addOne,
			Func<ContainerModule, bool> takeOne)
		{
			this.Name = name;

			this.filter = filter;
			this.get = get;
			this.getMax = getMax;
			this.set = set;
			this.addOne = addOne;
			this.takeOne = takeOne;
		}

		/// <summary>Removes from containers first, then from surplus. Partial takes are still carried out if any positive amount remains.</summary>
		public bool Consume(int amount, string optionalReason)
		{
			if (amount == 0)
				return true;

			if (amount < 0)
			{
				Debug.LogError("Trying to consume negative amount of " + Name + ", ignoring. amount=" + amount + ". reason=" + optionalReason);
				return false;
			}

			// Surplus is drawn first. Example: Surplus 3, amount 10, 5 in containers: Surplus
			// becomes 0, 7 is requested, 5 are taken, -2 is left over, the result is false, and
			// the 8 units already removed stay removed.
			if (TrackSurplus)
			{
				int amountTakenFromSurplus = Mathf.Min(Surplus, amount);
				Surplus -= amountTakenFromSurplus;
				amount -= amountTakenFromSurplus;
			}

			int leftoverAmount = ContainerModule.GiveOrTake(filter, -amount, addOne, takeOne);
			// The reason is recorded even when the take falls short.
			if (!string.IsNullOrEmpty(optionalReason)) changeReasons.Add(optionalReason);
			if (leftoverAmount != 0)
			{
				Debug.LogError("Couldn't take the remaining " + (-leftoverAmount) + " " + Name + ". Always check if can consume before actually consuming resource! Tried to take " + amount + ". reason=" + optionalReason);
				return false;
			}
			return true;
		}

		public void Add(int amount, string optionalReason)
		{
			if (amount == 0) return;

			if (amount < 0)
			{
				Debug.LogWarning("Trying to Add negative amount of " + Name + ", converting this to Consume action. amount=" + amount + ". reason=" + optionalReason);
				Consume(-amount, optionalReason);
				return;
			}

			// Whatever full containers couldn't hold goes to Surplus when tracking, or is lost
			// otherwise. Example: adding 10 with 4 free gives Surplus +6.
			int leftoverAmount = ContainerModule.GiveOrTake(filter, amount, addOne, takeOne);
			if (TrackSurplus) Surplus += leftoverAmount;
			if (!string.IsNullOrEmpty(optionalReason)) changeReasons.Add(optionalReason);
		}

		public void Set(int amount, string optionalReason)
		{
			// Compares against Total, which includes Surplus. Example: Total 12, Set(5) consumes
			// 7.
			int delta = amount - Total;
			if (delta > 0)
				Add(delta, optionalReason);
			else if (delta < 0)
				Consume(-delta, optionalReason);
		}

		public bool ConsumeButNotAll(int amount, string optionalReason)
		{
			// Leaves at least one unit. Example: Total 10, amount 15 consumes 9. With Total 0 it
			// passes -1, which Consume rejects with an error and false.
			return Consume(amount < Total ? amount : Total - 1, optionalReason); // if amount >= Total then Consume(Total - 1, optionalReason), else Consume(amount, optionalReason)
		}

		public void SetToPercent(float percent, string optionalReason)
		{
			// The result is rounded and floored at 0. Example: Total 7 at 30 gives 2.1, then 2.
			Set(Mathf.RoundToInt(Mathf.Max(Total * percent / 100, 0)), optionalReason);
		}

		public void SetToPercentFromSoftMax(float percent, string optionalReason)
		{
			Set(Mathf.RoundToInt(Mathf.Max(SoftMax * percent / 100, 0)), optionalReason);
		}

		/// <summary>
		/// Works like AddMaxable, but for all modules.
		/// Distributes x% to all containers regardless of Ownership.Owner.
		/// Leaves Surplus at 0 regardless of TrackSurplus.
		/// </summary>
		/// <param name="percent">Percent in range 0f-100f.</param>
		public void SetToPercentIndividually(float percent, string optionalReason)
		{
			// Scales each container's own count rather than the total, so where units sit is kept.
			List<ModuleData> modules = PerFrameCache.FindModules(filter);

			foreach (ModuleData module in modules)
			{
				ContainerModule container = module.Container;
				set(container, Mathf.RoundToInt(Mathf.Max(get(container) * percent / 100, 0)));
			}

			Surplus = 0;
		}

		/// <summary>
		/// Works like AddMaxable, but for all modules.
		/// Distributes x% to all containers regardless of Ownership.Owner.
		/// Leaves Surplus at 0 regardless of TrackSurplus.
		/// </summary>
		/// <param name="percent">Percent in range 0f-100f.</param>
		public void SetToPercentFromSoftMaxIndividually(float percent, string optionalReason)
		{
			// Sets each container to the percent of its own cap. Example: 50 on a cap of 9 gives
			// 4.5, then 4 or 5 by RoundToInt.
			List<ModuleData> modules = PerFrameCache.FindModules(filter);

			foreach (ModuleData module in modules)
			{
				ContainerModule container = module.Container;
				set(container, Mathf.RoundToInt(Mathf.Max(getMax(container) * percent / 100, 0)));
			}

			Surplus = 0;
		}

		public void DistributeSurplus(bool dumpExcess)
		{
			// Fills matching containers in list order up to their caps, unlike the spread used by
			// GiveOrTake.
			if (Surplus <= 0) return;

			List<ModuleData> modules = PerFrameCache.FindModules(filter);

			foreach (ModuleData module in modules)
			{
				ContainerModule container = module.Container;
				int freeSpace = getMax(container) - get(container);
				int amountUsed = Mathf.Min(freeSpace, Surplus);
				if (amountUsed > 0)
				{
					set(container, get(container) + amountUsed);
					Surplus -= amountUsed;
				}
			}

			// Without dumpExcess, whatever didn't fit stays in Surplus.
			if (dumpExcess)
				Surplus = 0;
		}

		public void PruneChangeReasons(int maxCount, int reasonsToRemoveIfOverMax)
		{
			// Drops the oldest entries from the front, and only once the count exceeds maxCount.
			// reasonsToRemoveIfOverMax must not exceed the list's Count, or List.RemoveRange
			// throws.
			if (changeReasons.Count > maxCount)
				changeReasons.RemoveRange(0, reasonsToRemoveIfOverMax);
		}

		public void RestoreState(int surplus)
		{
			// Ignored while tracking is off, keeping Surplus at 0.
			if (TrackSurplus) Surplus = surplus;
		}

		public void RedistributeTo(ContainerModule fromContainer, Ownership.Owner toOwner)
		{
			// Moves this resource out of one container into other unpacked containers of toOwner.
			// The source is zeroed whether or not everything fit, and any unplaced remainder goes
			// to Surplus when tracked.
			int amountInThisContainer = get(fromContainer);
			if (amountInThisContainer == 0) return;

			int notSucceededAmount = ContainerModule.GiveOrTake(m => m != null && !m.IsPackedForStoring && m.Container != null && m.Container != fromContainer && m.Ownership.GetOwner() == toOwner, amountInThisContainer, addOne, takeOne);
			set(fromContainer, 0);
			if (notSucceededAmount != 0 && TrackSurplus) Surplus += notSucceededAmount;
		}

		public static void RedistributeAllTo(ContainerModule fromContainer, Ownership.Owner toOwner)
		{
			// Uses toOwner's PlayerData, so any surplus left over lands on the receiving owner's
			// resources.
			PlayerData playerData = PerFrameCache.FindPlayerData(toOwner);

			playerData.Fuel.RedistributeTo(fromContainer, toOwner);
			playerData.Organics.RedistributeTo(fromContainer, toOwner);
			playerData.Explosives.RedistributeTo(fromContainer, toOwner);
			playerData.Exotics.RedistributeTo(fromContainer, toOwner);
			playerData.Synthetics.RedistributeTo(fromContainer, toOwner);
			playerData.Metals.RedistributeTo(fromContainer, toOwner);
		}
	}
}
