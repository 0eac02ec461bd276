/*
 * Applies one Operation to one stat chosen from GetPlayerDataItem.Item for the chosen owner, in a
 * single pass on entering the state. Health, resources, crew, credits and reputation go through
 * the public static helpers of UpdatePlayerData. The shipsDestroyed, modulesFound and
 * planetsVisited counters are changed inline and accept only IncrementByOne and AddValue. Any case
 * that does not succeed is logged as an error. No events are sent, and the action always finishes
 * on enter.
 */
namespace SOLRETOR.PlaymakerAction
{
    using System;
    using HutongGames.PlayMaker;
    using UnityEngine;
    using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

    [ActionCategory("SOLRETOR")]
    [Tooltip("Use this to add or take away resources and stats")]
    public class UpdatePlayerDataItem : FsmStateAction
    {
        [Tooltip("On which dataset it operates on")]
        [ObjectType(typeof(Ownership.Owner))]
        public FsmEnum ownership = new FsmEnum() { Value = Ownership.Owner.Me };

        /// <summary>
        /// Selects the stat to edit; None makes the action do nothing.
        /// </summary>
        [ObjectType(typeof(GetPlayerDataItem.Item))]
        public FsmEnum item;
        
        [ObjectType(typeof(UpdatePlayerData.Operation))]
		public FsmEnum operation;

        /// <summary>
        /// The only value passed to any update; every item is integer-based.
        /// </summary>
        public FsmInt intValue;
        /// <summary>
        /// Read only for the failure log message.
        /// </summary>
        public FsmFloat floatValue;
        /// <summary>
        /// Used only for CrewCount, to pick prefabs for new crewmembers; the two area enums below
        /// are used only there too.
        /// </summary>
        [ArrayEditor(VariableType.GameObject)]
        public FsmArray crewmemberPool;
        [ObjectType(typeof(Ship.TaskArea))]
        public FsmEnum crewSpawnArea;
        [ObjectType(typeof(Ship.TaskArea))]
        public FsmEnum crewMoveToArea;

        /// <summary>
        /// A None variable or an empty string becomes a null reason.
        /// </summary>
        public FsmString reasonToDisplay = new FsmString() { UseVariable = true, Value = null };
        
        public override void OnEnter()
        {
            var op = (UpdatePlayerData.Operation)this.operation.Value;
            var item = (GetPlayerDataItem.Item)this.item.Value;
            var ownership = (Ownership.Owner)this.ownership.Value;
            var pd = PerFrameCache.FindPlayerData(ownership);

            // These cases finish silently, with no event and no log.
            if (pd == null || op == UpdatePlayerData.Operation.None || item == GetPlayerDataItem.Item.None)
            {
                Finish();
                return;
            }

            string reason = (reasonToDisplay.IsNone || string.IsNullOrEmpty(reasonToDisplay.Value)) ? null : reasonToDisplay.Value;

            bool success = false;
            switch (item)
            {
                case GetPlayerDataItem.Item.Health:
                    // UpdateHealth reads pd.Ship directly, so the PlayerData must have a ship for
                    // a health edit.
                    success = UpdatePlayerData.UpdateHealth(pd, op, intValue.Value);
                    break;

                case GetPlayerDataItem.Item.Fuel:
                    success = UpdatePlayerData.UpdateResource(pd.Fuel, op, intValue.Value, reason);
                    break;
                
                case GetPlayerDataItem.Item.CrewCount:
                    var taskArea = (Ship.TaskArea)crewSpawnArea.Value;
                    var moveToArea = (Ship.TaskArea)crewMoveToArea.Value;
                    success = UpdatePlayerData.UpdateCrew(pd, op, intValue.Value, crewmemberPool, reason, taskArea, moveToArea);
                    break;
                
                case GetPlayerDataItem.Item.Organics:
                    success = UpdatePlayerData.UpdateResource(pd.Organics, op, intValue.Value, reason);
                    break;
                
                case GetPlayerDataItem.Item.Explosives:
                    success = UpdatePlayerData.UpdateResource(pd.Explosives, op, intValue.Value, reason);
                    break;

                case GetPlayerDataItem.Item.Exotics:
                    success = UpdatePlayerData.UpdateResource(pd.Exotics, op, intValue.Value, reason);
                    break;

                case GetPlayerDataItem.Item.Synthetics:
                    success = UpdatePlayerData.UpdateResource(pd.Synthetics, op, intValue.Value, reason);
                    break;

                case GetPlayerDataItem.Item.Metals:
                    success = UpdatePlayerData.UpdateResource(pd.Metals, op, intValue.Value, reason);
                    break;
                
                case GetPlayerDataItem.Item.Credits:
                    success = UpdatePlayerData.UpdateCredits(pd, op, intValue.Value, reason);
                    break;
				
				case GetPlayerDataItem.Item.RepPoints:
					success = UpdatePlayerData.UpdateRepPoints(pd, op, intValue.Value, reason);
					break;

				// Other operations leave success false and are logged below. AddValue is not
				// clamped, so a negative value lowers the counter.
				case GetPlayerDataItem.Item.ShipsDestroyed:
					if (op == UpdatePlayerData.Operation.IncrementByOne) 
					{
						pd.shipsDestroyed++;
						success = true;
					}
					else if (op == UpdatePlayerData.Operation.AddValue) 
					{
						pd.shipsDestroyed += intValue.Value;
						success = true;
					}
				    break;

				case GetPlayerDataItem.Item.ModulesFound:
					if (op == UpdatePlayerData.Operation.IncrementByOne) 
					{
						pd.modulesFound++;
						success = true;
					}
					else if (op == UpdatePlayerData.Operation.AddValue) 
					{
						pd.modulesFound += intValue.Value;
						success = true;
					}
				    break;

				case GetPlayerDataItem.Item.PlanetsVisited:
					if (op == UpdatePlayerData.Operation.IncrementByOne) 
					{
						pd.planetsVisited++;
						success = true;
					}
					else if (op == UpdatePlayerData.Operation.AddValue) 
					{
						pd.planetsVisited += intValue.Value;
						success = true;
					}
				    break;

                default:
                    // Items without a case log this error and then, because success is still
                    // false, the failure message as well.
                    Debug.LogError("Enum case not done for " + item);
                    break;
            }
            if (!success)
            {
                Debug.LogError("Couldn't do " + op + " on " + item + " (owner: " + ownership + ", ival: " + intValue.Value + ", fval: " + floatValue.Value + ")");
            }
            Finish();
        }
    };
}
