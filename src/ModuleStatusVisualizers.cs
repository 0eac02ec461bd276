/*
 * Drives a module's status overlay every frame from the ModuleData on a parent object. It scales
 * two bars to show health and reload readiness, and it switches a set of indicator objects on or
 * off from the module's flags: broken, unpowered, short of each resource or of crew, and turned
 * off. Every reference is optional, and a null field is skipped. Nothing happens until a parent
 * ModuleData exists.
 */
using UnityEngine;
using QuikGraph;

namespace SOLRETOR
{
    public class ModuleStatusVisualizers : MonoBehaviourExtended
    {
        public Transform healthBar;
        public Transform readynessBar;
        public GameObject darken;
        public GameObject broken;
        public GameObject noFuel;
        public GameObject noOrganics;
        public GameObject noExplosives;
        public GameObject noExotics;
        public GameObject noSynthetics;
        public GameObject noMetals;
        public GameObject noCrew;
        public GameObject noFullCrew;
        public GameObject noPower;
        public GameObject powerOn;
        public GameObject turnedOff;

        private ModuleData Module
        {
            get
            {
                return this.GetCachedComponentInParent<ModuleData>(true);
            }
        }

        void Start()
        {
            UpdateData();
        }

        /// <summary>
        /// Refreshing in LateUpdate shows values that other components changed in their Update
        /// during the same frame.
        /// </summary>
        private void LateUpdate()
        {
            UpdateData();
        }

        private void UpdateData()
        {
            var module = Module;

            if (module == null)
            {
                return;
            }

            // Resetting the world rotation on every refresh keeps the bars and icons upright even
            // when the module is rotated.
            transform.rotation = Quaternion.identity;

            if (healthBar != null)
            {
                VisualizeByScaling(healthBar, module.Health, module.MaxHealth, new Vector3(0, 1, 0));
            }

            if (readynessBar != null)
            {
                VisualizeByScaling(readynessBar, module.ReadyPoints, module.ReadyPointsPerReload, new Vector3(1, 0, 0));
            }

            if (darken != null)
            {
                // The dim overlay covers both a damaged and an unpowered module, while each
                // indicator below tracks a single condition.
                VisualizeByActivating(darken, !module.Healthy || !module.IsPowered);
            }

            if (broken != null)
            {
                VisualizeByActivating(broken, !module.Healthy);
            }

            if (noFuel != null)
            {
                VisualizeByActivating(noFuel, !module.EnoughFuel);
            }

            if (noOrganics != null)
            {
                VisualizeByActivating(noOrganics, !module.EnoughOrganics);
            }

            if (noExplosives != null)
            {
                VisualizeByActivating(noExplosives, !module.EnoughExplosives);
            }

            if (noExotics != null)
            {
                VisualizeByActivating(noExotics, !module.EnoughExotics);
            }

            if (noSynthetics != null)
            {
                VisualizeByActivating(noSynthetics, !module.EnoughSynthetics);
            }

            if (noMetals != null)
            {
                VisualizeByActivating(noMetals, !module.EnoughMetals);
            }

            if (noCrew != null)
            {
                VisualizeByActivating(noCrew, !module.EnoughOps);
            }

            if (noFullCrew != null)
            {
                VisualizeByActivating(noFullCrew, !module.AllOpsPresent);
            }

            if (noPower != null)
            {
                VisualizeByActivating(noPower, !module.EnoughPower);
            }

            if (turnedOff != null)
            {
                VisualizeByActivating(turnedOff.gameObject, !module.turnedOn);
            }

            if (powerOn != null)
            {
                // Unlike noPower, this needs both EnoughPower and IsPowered, so it can be off
                // while noPower is also off.
                VisualizeByActivating(powerOn, module.EnoughPower && module.IsPowered);
            }
        }

        /// <summary>
        /// Removes the filled fraction along the given axis. Health 3 of max 4 on axis (0,1,0)
        /// gives v = 0.75 and scale (1, 0.25, 1). A max of 0 counts as full and gives scale 0 on
        /// that axis, and the clamp keeps negative or overfull values within 0..1.
        /// </summary>
        static void VisualizeByScaling(Transform t, float current, float max, Vector3 axis)
        {
            var v = max == 0 ? 1 : (current / max);

            t.localScale = Vector3.one - Mathf.Clamp01(v) * axis;
        }

        /// <summary>
        /// SetActive is called only when the state differs, so indicators that have not changed are
        /// left untouched each frame.
        /// </summary>
        public static void VisualizeByActivating(GameObject go, bool show)
        {
            if (go.activeSelf != show)
            {
                go.SetActive(show);
            }
        }
    }
}
