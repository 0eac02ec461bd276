/*
 * Builds hover text for a ship on the same GameObject: its name and HP. Shipwide accuracy and
 * dodge are added only when the player has an unpacked, working combat sensor or passive combat
 * sensor.
 */
using System.Text;
using UnityEngine;

namespace SOLRETOR
{
	public class HoverableShip : Hoverable
	{
		Ship Ship
		{
			get
			{
				return GetCachedComponent<Ship>(true);
			}
		}

		public override void UpdateHoverText()
		{
            if (Ship == null)
            {
                return;
            }

			StringBuilder sb = new StringBuilder(Ship.displayName);
			sb.AppendFormat("\nHP: {0}/{1}", Ship.Health, Ship.MaxHealth);

		    // The sensor must be owned by Me, not packed for storing, and working. Otherwise only
		    // the name and HP are shown.
		    var combatSensor = PerFrameCache.FindModule(
		        m => (m.type == ModuleData.Type.CombatSensor || m.type == ModuleData.Type.PassiveCombatSensor) &&
		        (!m.IsPackedForStoring && m.Ownership.GetOwner() == Ownership.Owner.Me) &&
		        m.IsWorking
		    );

		    if (combatSensor != null)
		    {
                // The {0:0} format rounds the percentage to a whole number.
                sb.AppendFormat("\nShipwide accuracy: {0:0}%", Ship.ToHitPercent);
                sb.AppendFormat("\nShipwide dodge: {0:0}%", Ship.DodgePercent);
		    }

			hoverText = sb.ToString();
		}
	}
}
