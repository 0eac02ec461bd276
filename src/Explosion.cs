/*
 * Shows a short-lived explosion and decides whether to leave a damage spot. Start schedules the
 * object's destruction and enables the spot visuals only when the explosion sits fully on solid
 * ground. That means a collider in raycastMask at each of four points a fixed distance north,
 * south, east and west.
 */
using UnityEngine;

namespace SOLRETOR
{
    public class Explosion : MonoBehaviour
    {
        public GameObject damageSpotVisuals;
    
        public LayerMask raycastMask;
        public float destroyDelay = 2f;
        public bool createDamageSpot = true;
        public float damageSpotRadius = 1f;
        // Use this for initialization
        void Start()
        {
            Destroy(gameObject, destroyDelay);

            if (damageSpotVisuals != null)
            {
                // The four point tests are skipped when createDamageSpot is off, and the visuals
                // are then hidden.
                bool allRaycastHit = createDamageSpot && AllRaycastsHit();
                damageSpotVisuals.SetActive(allRaycastHit);
            }
        }

        /// <summary>
        /// These are point overlap tests in world axes, not raycasts; with radius 1 they probe one
        /// unit from the centre, and the first empty point ends the check.
        /// </summary>
        private bool AllRaycastsHit()
        {
            //North
            Collider2D collN = Physics2D.OverlapPoint(transform.position + new Vector3(0, damageSpotRadius, 0), raycastMask.value);

            if (collN == null)
                return false;

            //South
            Collider2D collS = Physics2D.OverlapPoint(transform.position + new Vector3(0, -damageSpotRadius, 0), raycastMask.value);

            if (collS == null)
                return false;

            //East
            Collider2D collE = Physics2D.OverlapPoint(transform.position + new Vector3(damageSpotRadius, 0, 0), raycastMask.value);

            if (collE == null)
                return false;

            //West
            Collider2D collW = Physics2D.OverlapPoint(transform.position + new Vector3(-damageSpotRadius, 0, 0), raycastMask.value);

            if (collW == null)
                return false;
            return true;
        }
    }
}
