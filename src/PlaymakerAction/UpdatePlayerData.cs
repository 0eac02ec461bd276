/*
 * Applies a configurable batch of edits to one owner's PlayerData: ship health, fuel and other
 * resources, crew size, credits, reputation points and a battles-survived counter. UpdateData
 * fetches the PlayerData once through PerFrameCache, runs every stat whose operation is not None
 * through a shared static helper in a fixed order, and then finishes the action. The static
 * helpers are public so other actions can apply a single Operation to a single stat. UpdateHealth
 * and UpdateResource always return true, while the crew, credit and reputation helpers return
 * false for operations their stat has no meaning for. Crew is changed by spawning or destroying
 * crewmember GameObjects, not by writing a number.
 */
namespace SOLRETOR.PlaymakerAction
{
    using System;
    using HutongGames.PlayMaker;
    using UnityEngine;
    using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

    [ActionCategory("SOLRETOR")]
    [Tooltip("Use this to add or take away resources and stats")]
    public class UpdatePlayerData : FsmStateAction
    {
        /// <summary>
        /// The enum value is cast to Ownership.Owner in UpdateData to pick which PlayerData is
        /// edited.
        /// </summary>
        [Tooltip("On which dataset it operates on")]
        [ObjectType(typeof(Ownership.Owner))]
        public FsmEnum ownership = new FsmEnum() { Value = Ownership.Owner.Me };

        /// <summary>
        /// A missing ship only skips this stat: noPlayerShipEvent is sent and every other stat is
        /// still updated.
        /// </summary>
        [Tooltip("Updates health of the 1st ship found")]
		public Operation healthOp;
		/// <summary>
		/// Each value field is read through .Value whenever its operation is not None, so it must
		/// be assigned in that case.
		/// </summary>
		public FsmInt healthValue;

        public Operation fuelOp;
        public FsmInt fuelValue;
        
        public Operation crewOp;
        public FsmInt crewValue;
        /// <summary>
        /// Prefabs that must carry a BuyableCrewmember component; one is picked at random for each
        /// crewmember added. It is used only when the crew count grows.
        /// </summary>
        [ArrayEditor(VariableType.GameObject)]
        public FsmArray crewmemberPool;
        /// <summary>
        /// Passed to BuyableCrewmember.AssignToShip for every spawned crewmember, together with
        /// crewMoveToArea.
        /// </summary>
        [ObjectType(typeof(Ship.TaskArea))]
        public FsmEnum crewSpawnArea;
        [ObjectType(typeof(Ship.TaskArea))]
        public FsmEnum crewMoveToArea;
        
        public Operation organicsOp;
        public FsmInt organicsValue;

        public Operation explosivesOp;
        public FsmInt explosivesValue;

        public Operation exoticsOp;
        public FsmInt exoticsValue;

        public Operation syntheticsOp;
        public FsmInt syntheticsValue;

        public Operation metalsOp;
        public FsmInt metalsValue;
		
		public Operation creditsOp;
		public FsmInt creditsValue;
		
		public Operation repPointsOp;
		public FsmInt repPointsValue;

        /// <summary>
        /// Read on every run, after all other stats have been updated.
        /// </summary>
        public FsmBool incrementBattlesSurvived;

        /// <summary>
        /// A None variable or an empty string both become a null reason, and a null reason adds
        /// nothing to the crew, credit or reputation reason lists.
        /// </summary>
        public FsmString reasonToDisplay = new FsmString() { UseVariable = true, Value = null };

        [Tooltip("Sent when there is no matching PlayerData in scene. Nothing gets updated")]	
        public FsmEvent noPlayerDataEvent;
        [Tooltip("Sent when there are no matching ships in scene AND attempting to update its stats. All other stats get updated")]
        public FsmEvent noPlayerShipEvent;

		/// <summary>
		/// Choose whether UpdateData runs on entering the state, on leaving it, or both; with both
		/// set, every edit is applied twice.
		/// </summary>
		public bool onEnter;
		public bool onExit;
		
        /// <summary>
        /// Also offered by UpdatePlayerDataItem. Only UpdateResource handles the Individually
        /// variants separately; the health, crew, credit and reputation helpers treat them like the
        /// plain percentage cases.
        /// </summary>
        public enum Operation
        {
            None,
            SetToMax,
            SetToZero,
            SetToValue,
            AddValue,
            IncrementByOne,
            SubValue,
            SubValueButNo0,
            SetToPercentage,       // value: percent quantity, compared to current quantity
            SetToPercentageFromMax, // value: percent quantity, compared to max quantity 
            SetToPercentageIndividually,	// value: percent quantity, compared to current quantity
            SetToPercentageFromMaxIndividually, // value: percent quantity, compared to max quantity
        };
        
        /// <summary>
        /// Editor defaults: every operation is None and the action runs on enter only.
        /// </summary>
        public override void Reset()
		{
			healthOp = Operation.None;
			healthValue = null;
            
            fuelOp = Operation.None;
            fuelValue = null;

            crewOp = Operation.None;
            crewValue = null;
            crewmemberPool = null;

            organicsOp = Operation.None;
            organicsValue = null;

            explosivesOp = Operation.None;
            explosivesValue = null;

            exoticsOp = Operation.None;
            exoticsValue = null;

            syntheticsOp = Operation.None;
            syntheticsValue = null;

            metalsOp = Operation.None;
            metalsValue = null;
			
			creditsOp = Operation.None;
			creditsValue = null;
			
			repPointsOp = Operation.None;
			repPointsValue = null;

            incrementBattlesSurvived = null;

			onEnter = true;
			onExit = false;
		}
   
        public override void OnEnter()
        {
            if (onEnter) 
            {
                UpdateData();
            }
        }

        public override void OnExit()
        {
            if (onExit)
            {
                UpdateData();
            }
        }

        /// <summary>
        /// Health is handled first, then the reason is resolved and passed to every later helper.
        /// The return values of the helpers are ignored here.
        /// </summary>
        void UpdateData()
        {
            var owner = (Ownership.Owner)ownership.Value;
            var playerData = PerFrameCache.FindPlayerData(owner);
            // Without PlayerData nothing is changed; the event is sent and the action finishes.
            if (playerData == null)
            {
                Fsm.Event(noPlayerDataEvent);
                Finish();
                return;
            }

			if (healthOp != Operation.None)
            {
				Ship ship = playerData.Ship;
                if (ship != null)
                {
                    UpdateHealth(playerData, healthOp, healthValue.Value);
                }
                else
                {
                    Fsm.Event(noPlayerShipEvent);
                }
			}
            
            // The reason is computed once and shared by all resource, crew, credit and reputation
            // updates in this run.
            string reason = (reasonToDisplay.IsNone || string.IsNullOrEmpty(reasonToDisplay.Value)) ? null : reasonToDisplay.Value;

            if (fuelOp != Operation.None)
            {
                UpdateResource(playerData.Fuel, fuelOp, fuelValue.Value, reason);
            }

            if (crewOp != Operation.None)
            {
                // The FsmEnum values are cast to Ship.TaskArea for spawn placement.
                var taskArea = (Ship.TaskArea)crewSpawnArea.Value;
                var moveToArea = (Ship.TaskArea)crewMoveToArea.Value;
                UpdateCrew(playerData, crewOp, crewValue.Value, crewmemberPool, reason, taskArea, moveToArea);
            }

            if (organicsOp != Operation.None)
            {
                UpdateResource(playerData.Organics, organicsOp, organicsValue.Value, reason);
            }

            if (explosivesOp != Operation.None)
            {
                UpdateResource(playerData.Explosives, explosivesOp, explosivesValue.Value, reason);
            }

            if (exoticsOp != Operation.None)
            {
                UpdateResource(playerData.Exotics, exoticsOp, exoticsValue.Value, reason);
            }

            if (syntheticsOp != Operation.None)
            {
                UpdateResource(playerData.Synthetics, syntheticsOp, syntheticsValue.Value, reason);
            }

            if (metalsOp != Operation.None)
            {
                UpdateResource(playerData.Metals, metalsOp, metalsValue.Value, reason);
            }
			
			if (creditsOp != Operation.None)
			{
				UpdateCredits(playerData, creditsOp, creditsValue.Value, reason);
			}
			
			if (repPointsOp != Operation.None)
			{
				UpdateRepPoints(playerData, repPointsOp, repPointsValue.Value, reason);
			}

            // Increments by exactly one, with no limit.
            if (incrementBattlesSurvived.Value)
            {
                playerData.battlesSurvived++;
            }

			Finish();
		}

		/// <summary>
		/// Positive delta spawns that many random prefabs from the pool; negative delta destroys
		/// that many crewmembers of the given owner.
		/// </summary>
		static void UpdateCrewCount(int delta, FsmArray crewmemberPool, Ship ship, Ship.TaskArea spawnArea, Ship.TaskArea moveToArea, Ownership.Owner owner)
		{
			// Each positive step spawns one crewmember. With an empty pool every step only logs a
			// warning, so a delta of 3 gives three warnings and no crew.
			for (; delta > 0; delta--)
			{
				if (crewmemberPool.Length <= 0)
				{
					Debug.LogWarning("Crewmember pool is empty, but crew op requires at least one pool item. Ignoring op");
				}
				else
				{
					// The integer Random.Range excludes its upper bound, so the index runs from 0
					// to Length - 1.
					var randomIndex = UnityEngine.Random.Range(0, crewmemberPool.Length);
					var crewmemberPrefab = crewmemberPool.Get(randomIndex) as GameObject;
					var newCrewmember = GameObject.Instantiate<GameObject>(crewmemberPrefab);
					var buyableCrewmember = newCrewmember.GetComponent<BuyableCrewmember>();
					buyableCrewmember.AssignToShip(ship, spawnArea, moveToArea);
				}
			}

			// The tagged objects are gathered once. Entries that are picked are set to null, so
			// the same object is never picked twice, because Destroy only removes objects at the
			// end of the frame.
			var crewmembers = GameObject.FindGameObjectsWithTag("Crewmember");
			for (; delta < 0; delta++)
			{
				GameObject crewmember = null;
				for (int i = 0; i < crewmembers.Length; i++)
				{
					var g = crewmembers[i];
					// Takes the first tagged object owned by the given owner, in the order
					// FindGameObjectsWithTag returns them, not a random one. Every object tagged
					// Crewmember needs an Ownership component.
					if (g != null && g.GetComponent<Ownership>().GetOwner() == owner)
					{
						crewmember = g;
						crewmembers[i] = null;
						break;
					}
				}
				// Each removal step that finds no owned crewmember logs its own error and removes
				// nothing.
				if (crewmember == null)
				{
					Debug.LogError("Bug. Requested to destroy more crewmembers than available. Ignoring op");
				}
				else
				{
					GameObject.Destroy(crewmember);
				}
			}
		}
		
		/// <summary>
		/// Precondition: playerData.Ship must not be null. SetToValue is written without clamping,
		/// and None changes nothing.
		/// </summary>
		public static bool UpdateHealth(PlayerData playerData, Operation healthOp, int healthValue)
		{
			var ship = playerData.Ship;
            switch (healthOp)
            {
                case Operation.SetToMax:
				    ship.Health = ship.MaxHealth;
                    break;
                case Operation.SetToZero:
				    ship.Health = 0;
                    break;
                case Operation.SetToValue:
                    ship.Health = healthValue;
                    break;
                case Operation.AddValue:
                case Operation.IncrementByOne:
                    // A negative add lowers health, with a floor of 0. Example: Health 8,
                    // MaxHealth 10, AddValue 5 gives 13, which is clamped to 10.
                    ship.Health = Mathf.Clamp(ship.Health + (healthOp == Operation.AddValue ? healthValue : 1), 0, ship.MaxHealth);
                    break;
                case Operation.SubValue:
                case Operation.SubValueButNo0:
				    // SubValueButNo0 raises the lower bound to 1. Example: Health 5 with
				    // SubValueButNo0 9 gives -4, which is clamped to 1.
				    ship.Health = Mathf.Clamp(ship.Health - healthValue, (healthOp == Operation.SubValueButNo0) ? 1 : 0, ship.MaxHealth);
                    break;
                case Operation.SetToPercentage:
                case Operation.SetToPercentageIndividually:
                    // Integer arithmetic multiplies before dividing, so the result truncates.
                    // Example: Health 7 at 50 gives 350 / 100 = 3. A negative percent counts as 0,
                    // and a percent above 100 can raise health up to MaxHealth.
                    ship.Health = Mathf.Clamp(ship.Health * Mathf.Max(healthValue, 0) / 100, 0, ship.MaxHealth);
                    break;
                case Operation.SetToPercentageFromMax:
                case Operation.SetToPercentageFromMaxIndividually:
                    // The percent is clamped to 0..100. Example: MaxHealth 30 at 33 gives 990 /
                    // 100 = 9, and at 150 gives 30.
                    ship.Health = ship.MaxHealth * Mathf.Clamp(healthValue, 0, 100) / 100;
                    break;
            }
			return true;
		}
		
		/// <summary>
		/// Maps each Operation onto one PlayerResource method, and SetToMax uses SoftMax. This
		/// method applies no limits of its own; None changes nothing.
		/// </summary>
		public static bool UpdateResource(PlayerResource r, Operation op, int value, string reason)
		{
		    switch (op)
		    {
		        case Operation.SetToMax:
		            r.Set(r.SoftMax, reason);
		            break;
		        case Operation.SetToZero:
		            r.Set(0, reason);
		            break;
		        case Operation.SetToValue:
		            r.Set(value, reason);
		            break;
		        case Operation.AddValue:
		            r.Add(value, reason);
		            break;
		        case Operation.IncrementByOne:
		            r.Add(1, reason);
		            break;
		        case Operation.SubValue:
		            r.Consume(value, reason);
		            break;
		        case Operation.SubValueButNo0:
		            r.ConsumeButNotAll(value, reason);
		            break;
		        case Operation.SetToPercentage:
		            r.SetToPercent(value, reason);
		            break;
		        case Operation.SetToPercentageFromMax:
		            r.SetToPercentFromSoftMax(value, reason);
		            break;
                case Operation.SetToPercentageIndividually:
                    r.SetToPercentIndividually(value, reason);
                    break;
                case Operation.SetToPercentageFromMaxIndividually:
                    r.SetToPercentFromSoftMaxIndividually(value, reason);
                    break;
            }
	        return true;
		}
		
		/// <summary>
		/// Works out a target crew count, then passes target minus the current count to
		/// UpdateCrewCount as a delta. Example: CrewCount 4 with SetToValue 6 gives a delta of +2,
		/// so two crewmembers are spawned.
		/// </summary>
		public static bool UpdateCrew(PlayerData pd, Operation crewOp, int crewValue, FsmArray crewmemberPool, string reason, Ship.TaskArea spawnArea, Ship.TaskArea moveToArea)
		{
			switch (crewOp)
			{
				case Operation.SetToMax:
					Debug.LogError("Can't set crew to max");
					return false;
				case Operation.SetToZero:
					// SetToZero removes as many of this owner's crewmembers as CrewCount reports.
					UpdateCrewCount(-pd.CrewCount, crewmemberPool, pd.Ship, spawnArea, moveToArea, pd.Ownership.GetOwner());
					break;
				case Operation.SetToValue:
					UpdateCrewCount(crewValue - pd.CrewCount, crewmemberPool, pd.Ship, spawnArea, moveToArea, pd.Ownership.GetOwner());
					break;
				case Operation.AddValue:
				case Operation.IncrementByOne:
					// Clamped to 0..MAX_CREW_SAFETY_LIMIT. Example: CrewCount 3 with AddValue -5
					// gives -2, which becomes 0, a delta of -3.
					var crewCount = Mathf.Clamp(pd.CrewCount + (crewOp == Operation.AddValue ? crewValue : 1), 0, PlayerData.MAX_CREW_SAFETY_LIMIT);
					UpdateCrewCount(crewCount - pd.CrewCount, crewmemberPool, pd.Ship, spawnArea, moveToArea, pd.Ownership.GetOwner());
					break;
				case Operation.SubValue:
				case Operation.SubValueButNo0:
					// Example: CrewCount 3 with SubValueButNo0 5 gives -2, which is clamped to 1,
					// a delta of -2.
					var crewCount2 = Mathf.Clamp(pd.CrewCount - crewValue, (crewOp == Operation.SubValueButNo0) ? 1 : 0, PlayerData.MAX_CREW_SAFETY_LIMIT);
					UpdateCrewCount(crewCount2 - pd.CrewCount, crewmemberPool, pd.Ship, spawnArea, moveToArea, pd.Ownership.GetOwner());
					break;
				case Operation.SetToPercentage:
				case Operation.SetToPercentageIndividually:
					// Integer percent of the current count. Example: 5 crew at 50 gives 250 / 100
					// = 2, a delta of -3.
					var crewCount3 = Mathf.Clamp(pd.CrewCount * Mathf.Max(crewValue, 0) / 100, 0, PlayerData.MAX_CREW_SAFETY_LIMIT);
					UpdateCrewCount(crewCount3 - pd.CrewCount, crewmemberPool, pd.Ship, spawnArea, moveToArea, pd.Ownership.GetOwner());
					break;
				case Operation.SetToPercentageFromMax:
				case Operation.SetToPercentageFromMaxIndividually:
					Debug.LogError("Can't set crew to percentage from max, there's no max crew");
					return false;
				default:
					// None returns before any reason is recorded.
					return true;
			}
			// Reached only by the change operations. The reason is added even when the computed
			// delta is 0.
			if (!string.IsNullOrEmpty(reason))
			{
				pd.crewChangeReasons.Add(reason);
			}
			return true;
		}
		
		/// <summary>
		/// No upper bound. SetToValue and IncrementByOne are not floored; AddValue, SubValue and
		/// the percentage cases keep the value at 0 or more.
		/// </summary>
		public static bool UpdateRepPoints(PlayerData playerData, Operation repPointsOp, int repPointsValue, string reason)
		{
			switch (repPointsOp)
			{
				case Operation.SetToMax:
					Debug.LogError("Can't set repPoints to max");
					return false;
				case Operation.SetToZero:
					playerData.RepPoints = 0;
					break;
				case Operation.SetToValue:
					playerData.RepPoints = repPointsValue;
					break;
				case Operation.AddValue:
					// Example: 3 RepPoints with AddValue -10 gives -7, which is floored to 0.
					playerData.RepPoints = Mathf.Max(playerData.RepPoints + repPointsValue, 0);
					break;
				case Operation.IncrementByOne:
					playerData.RepPoints++;
					break;
				case Operation.SubValue:
				case Operation.SubValueButNo0:
					// SubValueButNo0 floors at 1. Example: 4 with SubValueButNo0 10 gives 1.
					playerData.RepPoints = Mathf.Max(playerData.RepPoints - repPointsValue, (repPointsOp == Operation.SubValueButNo0) ? 1 : 0);
					break;
				case Operation.SetToPercentage:
				case Operation.SetToPercentageIndividually:
					// Integer percent of the current value. Example: 15 at 50 gives 7.
					playerData.RepPoints = playerData.RepPoints * Mathf.Max(repPointsValue, 0) / 100;
					break;
				case Operation.SetToPercentageFromMax:
				case Operation.SetToPercentageFromMaxIndividually:
					Debug.LogError("Can't set repPoints to percentage from max");
					return false;
				default:
					return true;
			}
			if (!string.IsNullOrEmpty(reason))
			{
				playerData.repPointsChangeReasons.Add(reason);
			}
			return true;
		}
		
		/// <summary>
		/// Follows the same rules as UpdateRepPoints: no upper bound, floors only on add, subtract
		/// and percentage, and the reason is recorded only after a change.
		/// </summary>
		public static bool UpdateCredits(PlayerData playerData, Operation op, int value, string reason)
		{
			switch (op)
			{
				case Operation.SetToMax:
					Debug.LogError("Can't set repPoints to max");
					return false;
				case Operation.SetToZero:
					playerData.Credits = 0;
					break;
				case Operation.SetToValue:
					playerData.Credits = value;
					break;
				case Operation.AddValue:
					playerData.Credits = Mathf.Max(playerData.Credits + value, 0);
					break;
				case Operation.IncrementByOne:
					playerData.Credits++;
					break;
				case Operation.SubValue:
				case Operation.SubValueButNo0:
					playerData.Credits = Mathf.Max(playerData.Credits - value, (op == Operation.SubValueButNo0) ? 1 : 0);
					break;
				case Operation.SetToPercentage:
				case Operation.SetToPercentageIndividually:
					// Example: 99 credits at 10 gives 990 / 100 = 9.
					playerData.Credits = playerData.Credits * Mathf.Max(value, 0) / 100;
					break;
				case Operation.SetToPercentageFromMax:
				case Operation.SetToPercentageFromMaxIndividually:
					Debug.LogError("Can't set credits to percentage from max");
					return false;
				default:
					return true;
			}
			if (!string.IsNullOrEmpty(reason))
			{
				playerData.creditsChangeReasons.Add(reason);
			}
			return true;
		}
    };
}
