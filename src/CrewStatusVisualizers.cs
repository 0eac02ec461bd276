/*
 * Shows or hides the wounded and unhappy markers of the parent crewmember, in Start and then in
 * every LateUpdate. The wounded marker follows health below max, and the unhappy marker follows
 * Unhappy. The object's world rotation is reset to identity each time, which keeps the markers
 * upright while the parent turns.
 */
using UnityEngine;


namespace SOLRETOR
{
    public class CrewStatusVisualizers : MonoBehaviourExtended
    {
        public GameObject wounded;
        public GameObject unhappy;

        private Crewmember Crewmember => this.GetCachedComponentInParent<Crewmember>();

        private void Start()
        {
            this.UpdateData();
        }

        private void LateUpdate()
        {
            this.UpdateData();
        }

        private void UpdateData()
        {
            if (this.Crewmember == null)
                return;

            // Reset rotation
            this.transform.rotation = Quaternion.identity;

            // Visualize
            ModuleStatusVisualizers.VisualizeByActivating(this.wounded, this.Crewmember.health < this.Crewmember.maxHealth);
            ModuleStatusVisualizers.VisualizeByActivating(this.unhappy, this.Crewmember.Unhappy);
        }
    }
}
