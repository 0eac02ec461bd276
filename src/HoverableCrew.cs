/*
 * Builds hover text for a crewmember found on the same GameObject. The name is always shown. HP
 * and a status line are added only for crew of type Regular.
 */
using System.Text;
using UnityEngine;

namespace SOLRETOR
{
    public class HoverableCrew : Hoverable
    {
        Crewmember Crewmember
        {
            get
            {
                return GetCachedComponent<Crewmember>(true);
            }
        }

        public override void UpdateHoverText()
        {
            var crewmember = Crewmember;
            // Returns with hoverText unchanged when no Crewmember is attached.
            if (crewmember == null)
                return;

            StringBuilder sb = new StringBuilder(crewmember.displayName);

            if(crewmember.type == Crewmember.Type.Regular)
            {
                sb.AppendFormat("\nHP: {0}/{1}", crewmember.health, crewmember.maxHealth);

                string statusString = crewmember.GetStatusString();
                // The status line is added only when the status string is non-empty, so no blank
                // line appears.
                if(!string.IsNullOrEmpty(statusString))
                {
                    sb.Append('\n').Append(statusString);
                }
            }

            hoverText = sb.ToString();
        }
    }
}
