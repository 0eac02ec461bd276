/*
 * Reads one player statistic, picked by the item enum, from the PlayerData of a chosen owner and
 * writes it into FSM int, float and optional string variables. DoIt hands the owner and item to
 * the static GetData. GetData finds the PlayerData through PerFrameCache and fills the int or
 * float result in a first switch. When a string output is wanted, a second switch formats a
 * display string from that result. The action can run on entering the state, on leaving it and
 * each frame; when no PlayerData is found all outputs are reset and playerDataIsNullEvent is sent.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("Takes a variable out from PlayerData")]
    public class GetPlayerDataItem : FsmStateAction
    {
        /// <summary>
        /// Unity serializes enum fields by their integer value, so the explicit numbers fix what
        /// saved actions select: inserting or reordering members ahead of them would shift every
        /// later item. The values 4, 8, 17, 43, 47 and 55 to 59 are unassigned. Members ending in
        /// _float come back through the float output; every other member except None comes back
        /// through the int output.
        /// </summary>
        public enum Item {
            None,
            Fuel, MaxFuel, CrewCount, Health = 5, MaxHealth, Credits, RepPoints = 9,
            RadarRange, MetersPerFuelUnit_float, StarmapSpeed_float, AsteroidDeflChance,
            Shield, MaxShield, DodgePercent, ToHitPercent = 18, ShipCount,
            Organics, MaxOrganics, Explosives, MaxExplosives,StarmapStealthDetectionLevel,
            SectorRadarRange,
            CurrentStarmapRadarRange_float, CurrentSectorRadarRange_float, CurrentMetersPerFuelUnit_float,
            CurrentStarmapSpeed_float, CurrentAsteroidDeflectionPercent,
            CurrentStarmapStealthDetectionLevel,
            ShipPowerCapacity,ShipPowerConsumed,ShipPowerUsefullyConsumedNow,
            RealTimePassed_float,DistanceTravelled_float,
            BattlesSurvived,ShipsDestroyed,ModulesFound,PlanetsVisited,
            FuelConsumptionSpeed_float,OrganicsConsumptionSpeed_float,
            ExplosivesConsumptionSpeed_float = 44,
            FuelProductionSpeed_float,OrganicsProductionSpeed_float,
            ExplosivesProductionSpeed_float = 48,
            
            ExoticsConsumptionSpeed_float,SyntheticsConsumptionSpeed_float,MetalsConsumptionSpeed_float,
            ExoticsProductionSpeed_float,SyntheticsProductionSpeed_float,MetalsProductionSpeed_float,
            
            Exotics = 60, MaxExotics, Synthetics, MaxSynthetics, Metals, MaxMetals,
        }
        
        public Item item;
        
        /// <summary>
        /// Receives the value of int items; for float items and None it is set to 0.
        /// </summary>
        [UIHint(UIHint.Variable)]
        public FsmInt storeValue;
        
        /// <summary>
        /// Receives the value of items ending in _float; for all other items it is set to 0.
        /// </summary>
        [UIHint(UIHint.Variable)]
        public FsmFloat storeFloatValue;

        /// <summary>
        /// Whether this is None decides if GetData builds a display string at all; when bound to a
        /// variable it receives that string, e.g. "35%" or "+1.5 per minute".
        /// </summary>
        [UIHint(UIHint.Variable)]
        public FsmString storeFormattedText;
        
        /// <summary>
        /// Sent from DoIt after the outputs have been zeroed, when no PlayerData exists for the
        /// chosen owner.
        /// </summary>
        public FsmEvent playerDataIsNullEvent;

        public bool onEnter;
        public bool onExit;
        public bool everyFrame;
        
        /// <summary>
        /// Selects whose PlayerData is read; the value is cast to Ownership.Owner on each run and
        /// defaults to Me.
        /// </summary>
        [ObjectType(typeof(Ownership.Owner))]
        public FsmEnum ownership = new FsmEnum { Value = Ownership.Owner.Me };

        public override void Reset()
        {
            item = Item.None;
            storeValue = null;
            // By default the action reads once on entering the state and does not read on exit or
            // keep running.
            onEnter = true;
            onExit = false;
            everyFrame = false;
        }

        public override void OnEnter()
        {
            // With onEnter false nothing is read here and Finish is not called, so PlayMaker keeps
            // calling OnUpdate and the value is read every frame regardless of everyFrame.
            if (onEnter)
            {
                DoIt();
                // Finishing stops OnUpdate; with everyFrame set the action stays active and
                // OnUpdate refreshes the outputs each frame.
                if (!everyFrame)
                    Finish();
            }
        }

        public override void OnExit()
        {
            // Reading on exit is independent of onEnter, so the outputs can capture the values as
            // the state is left.
            if (onExit)
            {
                DoIt();
            }
        }

        public override void OnUpdate()
        {
            DoIt();
        }
        
        public void DoIt()
        {
            int ival;
            float fval;
            string sval;
            // The string is requested only when storeFormattedText is bound to a variable, which
            // skips the formatting for actions that need only numbers.
            bool success = GetData((Ownership.Owner) ownership.Value, item, out ival, out fval, !storeFormattedText.IsNone, out sval);
            // All three outputs are written unconditionally, so a failed lookup or an item of the
            // other type overwrites earlier values with 0, 0 and null.
            storeValue.Value = ival;
            storeFloatValue.Value = fval;
            storeFormattedText.Value = sval;
            // The event is raised after the outputs are written, so a transition it triggers
            // already sees the zeroed values.
            if (!success)
            {
                Fsm.Event(playerDataIsNullEvent);
            }
        }

        /// <summary>
        /// Public and static, so it needs no action instance. Returns false only when no PlayerData
        /// is found for owner, leaving ival, fval and sval at 0, 0 and null. Outputs an item does
        /// not use also stay at their zero defaults; for example, for Item.Credits fval stays 0.
        /// </summary>
        public static bool GetData(Ownership.Owner owner, Item item, out int ival, out float fval, bool buildSval, out string sval)
        {
            PlayerData data = PerFrameCache.FindPlayerData(owner);

            // Outputs are defaulted before the null check because out parameters must be assigned
            // on every return path, including the early false return.
            ival = 0;
            fval = 0;
            sval = null;
            
            if (data == null)
                return false;

            switch (item)
            {
                // None returns true with both numbers zero and, if a string was requested, sval
                // stays null.
                case Item.None:
                    break;
                case Item.Fuel:
                    ival = data.Fuel.Total;
                    break;
                case Item.MaxFuel:
                    ival = data.Fuel.SoftMax;
                    break;
                case Item.CrewCount:
                    ival = data.CrewCount;
                    break;
                case Item.Health:
                    ival = data.Ship.Health;
                    break;
                case Item.MaxHealth:
                    ival = data.Ship.MaxHealth;
                    break;
                case Item.Credits:
                    ival = data.Credits;
                    break;
                case Item.RepPoints:
                    ival = data.RepPoints;
                    break;
                case Item.Organics:
                    ival = data.Organics.Total;
                    break;
                case Item.MaxOrganics:
                    ival = data.Organics.SoftMax; 
                    break;
                case Item.Explosives:
                    ival = data.Explosives.Total;
                    break;
                case Item.MaxExplosives:
                    ival = data.Explosives.SoftMax;
                    break;
                case Item.RadarRange:
                    ival = data.StarmapRadarRange;
                    break;
                case Item.MetersPerFuelUnit_float:
                    fval = data.MetersPerFuelUnit;
                    break;
                case Item.StarmapSpeed_float:
                    fval = data.StarmapSpeed;
                    break;
                case Item.AsteroidDeflChance:
                    ival = data.AsteroidDeflectionPercent;
                    break;
                case Item.Shield:
                    // A ship without a shield reports 0 for both current and maximum shield points
                    // instead of reading the shield object.
                    ival = data.Ship.HasShield ? data.Ship.shield.ShieldPoints : 0;
                    break;
                case Item.MaxShield:
                    ival = data.Ship.HasShield ? data.Ship.MaxShieldPoints : 0;
                    break;
                case Item.DodgePercent:
                    ival = data.Ship.DodgePercent;
                    break;
                case Item.ToHitPercent:
                    ival = data.Ship.ToHitPercent;
                    break;
                case Item.ShipCount:
                    ival = data.ShipCount;
                    break;
                case Item.StarmapStealthDetectionLevel:
                    ival = data.StarmapStealthDetectionLevel;
                    break;
                case Item.SectorRadarRange:
                    ival = data.SectorRadarRange;
                    break;
                case Item.CurrentStarmapRadarRange_float:
                    fval = data.CurrentStarmapRadarRange;
                    break;
                case Item.CurrentSectorRadarRange_float:
                    fval = data.CurrentSectorRadarRange;
                    break;
                case Item.CurrentMetersPerFuelUnit_float:
                    fval = data.CurrentMetersPerFuelUnit;
                    break;
                case Item.CurrentStarmapSpeed_float:
                    fval = data.CurrentStarmapSpeed;
                    break;
                case Item.CurrentAsteroidDeflectionPercent:
                    ival = data.CurrentAsteroidDeflectionPercent;
                    break;
                case Item.CurrentStarmapStealthDetectionLevel:
                    ival = data.CurrentStarmapStealthDetectionLevel;
                    break;
                case Item.ShipPowerCapacity:
                    ival = data.Ship.PowerCapacity;
                    break;
                case Item.ShipPowerConsumed:
                    ival = data.Ship.PowerConsumed;
                    break;
                case Item.ShipPowerUsefullyConsumedNow:
                    ival = data.Ship.PowerUsefullyConsumedNow;
                    break;
                case Item.RealTimePassed_float:
                    fval = data.realTimePassed;
                    break;
                case Item.DistanceTravelled_float:
                    fval = data.distanceTravelled;
                    break;
                case Item.BattlesSurvived:
                    ival = data.battlesSurvived;
                    break;
                case Item.ShipsDestroyed:
                    ival = data.shipsDestroyed;
                    break;
                case Item.ModulesFound:
                    ival = data.modulesFound;
                    break;
                case Item.PlanetsVisited:
                    ival = data.planetsVisited;
                    break;
                case Item.FuelConsumptionSpeed_float:
                    fval = data.GetRecentFuelConsumptionSpeed(null);
                    break;
                case Item.OrganicsConsumptionSpeed_float:
                    fval = data.GetRecentOrganicsConsumptionSpeed(null);
                    break;
                case Item.ExplosivesConsumptionSpeed_float:
                    fval = data.GetRecentExplosivesConsumptionSpeed(null);
                    break;
                case Item.FuelProductionSpeed_float:
                    fval = data.GetRecentFuelProductionSpeed(null);
                    break;
                case Item.OrganicsProductionSpeed_float:
                    fval = data.GetRecentOrganicsProductionSpeed(null);
                    break;
                case Item.ExplosivesProductionSpeed_float:
                    fval = data.GetRecentExplosivesProductionSpeed(null);
                    break;
                case Item.ExoticsConsumptionSpeed_float:
                    fval = data.GetRecentExoticsConsumptionSpeed(null);
                    break;
                case Item.SyntheticsConsumptionSpeed_float:
                    fval = data.GetRecentSyntheticsConsumptionSpeed(null);
                    break;
                case Item.MetalsConsumptionSpeed_float:
                    fval = data.GetRecentMetalsConsumptionSpeed(null);
                    break;
                case Item.ExoticsProductionSpeed_float:
                    fval = data.GetRecentExoticsProductionSpeed(null);
                    break;
                case Item.SyntheticsProductionSpeed_float:
                    fval = data.GetRecentSyntheticsProductionSpeed(null);
                    break;
                case Item.MetalsProductionSpeed_float:
                    fval = data.GetRecentMetalsProductionSpeed(null);
                    break;
                
                
                case Item.Exotics:
                    ival = data.Exotics.Total;
                    break;
                case Item.MaxExotics:
                    ival = data.Exotics.SoftMax;
                    break;
                case Item.Synthetics:
                    ival = data.Synthetics.Total;
                    break;
                case Item.MaxSynthetics:
                    ival = data.Synthetics.SoftMax;
                    break;
                case Item.Metals:
                    ival = data.Metals.Total;
                    break;
                case Item.MaxMetals:
                    ival = data.Metals.SoftMax;
                    break;
                
                // Unhandled items are logged, but GetData still returns true with zero values, so
                // the FSM gets no null-data event for them.
                default:
                    Debug.LogError("Enum "+item+" not implemented");
                    break;
            }

            // Formatting reads the ival or fval just set above, so each case here must use the
            // same output that the item's first-switch case filled.
            if (buildSval)
            {
                switch (item)
                {
                    case Item.None:
                        break;
                    case Item.Fuel:
                    case Item.MaxFuel:
                    case Item.CrewCount:
                    case Item.Health:
                    case Item.MaxHealth:
                    case Item.Credits:
                    case Item.RepPoints:
                    case Item.Shield:
                    case Item.MaxShield:
                    case Item.ShipCount:
                    case Item.Organics:
                    case Item.MaxOrganics:
                    case Item.Explosives:
                    case Item.MaxExplosives:
                    case Item.StarmapStealthDetectionLevel:
                    case Item.CurrentStarmapStealthDetectionLevel:
                    case Item.ShipPowerCapacity:
                    case Item.ShipPowerConsumed:
                    case Item.ShipPowerUsefullyConsumedNow:
                    case Item.BattlesSurvived:
                    case Item.ShipsDestroyed:
                    case Item.ModulesFound:
                    case Item.PlanetsVisited:
                    
                    case Item.Exotics:
                    case Item.MaxExotics:
                    case Item.Synthetics:
                    case Item.MaxSynthetics:
                    case Item.Metals:
                    case Item.MaxMetals:
                        // Whole counts are shown as plain integers; for example, 120 credits
                        // becomes "120".
                        sval = ival.ToString();
                        break;
                    case Item.AsteroidDeflChance:
                    case Item.DodgePercent:
                    case Item.ToHitPercent:
                    case Item.CurrentAsteroidDeflectionPercent:
                        // Percent items are held as whole numbers; for example, 35 becomes "35%".
                        sval = string.Format("{0}%", ival);
                        break;
                    case Item.StarmapSpeed_float:
                    case Item.CurrentStarmapSpeed_float:
                    case Item.DistanceTravelled_float:
                        // The 0.0 pattern rounds to one decimal, so 12.345 becomes "12.3"; the
                        // decimal separator follows the current culture.
                        sval = string.Format("{0:0.0}", fval);
                        break;
                    case Item.FuelConsumptionSpeed_float:
                    case Item.OrganicsConsumptionSpeed_float:
                    case Item.ExplosivesConsumptionSpeed_float:
                    
                    case Item.ExoticsConsumptionSpeed_float:
                    case Item.SyntheticsConsumptionSpeed_float:
                    case Item.MetalsConsumptionSpeed_float:
                        // The rate is scaled by 60 and prefixed with a minus sign, with no unit
                        // text; for example, 0.05 gives "-3.0".
                        sval = string.Format("-{0:0.0}", fval*60);
                        break;
                    case Item.FuelProductionSpeed_float:
                    case Item.OrganicsProductionSpeed_float:
                    case Item.ExplosivesProductionSpeed_float:
                    
                    case Item.ExoticsProductionSpeed_float:
                    case Item.SyntheticsProductionSpeed_float:
                    case Item.MetalsProductionSpeed_float:
                        // Same scaling by 60, with a plus sign and a unit; for example, 0.025
                        // gives "+1.5 per minute".
                        sval = string.Format("+{0:0.0} per minute", fval * 60);
                        break;
                    case Item.RealTimePassed_float:
                        // Dividing by 60 and casting truncates to whole minutes, so 150 gives "2
                        // minutes" and anything below 60 gives "0 minutes".
                        sval = string.Format("{0:0} minutes", (int) (fval/60));
                        break;
                    case Item.RadarRange:
                    case Item.SectorRadarRange:
                        // Integer ranges get the ru suffix, so 8 gives "8ru"; the float ranges
                        // below use one decimal with the same suffix.
                        sval = string.Format("{0}ru", ival);
                        break;
                    case Item.MetersPerFuelUnit_float:
                    case Item.CurrentMetersPerFuelUnit_float:
                        sval = string.Format("{0:0.0}ru", fval);
                        break;
                    case Item.CurrentStarmapRadarRange_float:
                    case Item.CurrentSectorRadarRange_float:
                        sval = string.Format("{0:0.0}ru", fval);
                        break;
                }
            }

            // Reached for every item once PlayerData exists, including None and unhandled items.
            return true;
        }
    }
}
