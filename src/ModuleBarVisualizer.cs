/*
 * Shows a module stat as a bar by scaling a sprite each frame. The stat is read from the
 * ModuleData found through the parent lookup. The bar grows as the stat falls below its maximum,
 * so it measures what is missing. Health and readiness each have their own ratio, and a zero
 * maximum counts as full.
 */
using UnityEngine;

namespace SOLRETOR
{
    // Attached to a module bar sprite
    public class ModuleBarVisualizer : MonoBehaviourExtended
    {
        public enum Stat
        {
            None,
            Health,
            Readyness
        }
        public Stat stat;

        ModuleData Module
        {
            get
            {
                return GetCachedComponentInParent<ModuleData>(true);
            }
        }

        [Tooltip("Set to rotate")]
        public Transform rootToRotate;
        [Tooltip("SCALE.Y is changed based on module HP and maxHP")]
        public Transform sprite;

        public bool scaleY = false;
        public bool scaleX = true;

        public float maxScale = 16;

        void Update()
        {
            UpdateData();
        }

        void UpdateData()
        {
            var module = Module;
            if(module == null) {
                return;
            }
            
            if(rootToRotate != null) {
                // Keeps the bar level in world space whatever the parent's rotation.
                rootToRotate.rotation = Quaternion.identity;
            }

            float ratio = 0;

            switch(stat) {
                case Stat.Health:
                    var maxHealth = module.MaxHealth;
                    // A zero maximum counts as full. Example: Health 30 of MaxHealth 120 gives a
                    // ratio of 0.25.
                    ratio = maxHealth == 0 ? 1 : (float)module.Health / maxHealth;
                break;
                case Stat.Readyness:
                    var readyPtsPerReload = module.ReadyPointsPerReload;
                    ratio = readyPtsPerReload == 0 ? 1 : module.ReadyPoints / module.ReadyPointsPerReload;
                break;
            }

            // Example: a ratio of 0.25 gives 0.75 * 16 = 12. A full stat gives 0, and Stat.None
            // leaves the ratio at 0 and so gives the full maxScale.
            float size = (1 - Mathf.Clamp01(ratio)) * maxScale;
            Vector3 scale = sprite.localScale;
            // Only the axes that are enabled are overwritten; the others keep the sprite's
            // existing scale.
            if(scaleX) {
                scale.x = size;
            }
            if(scaleY) {
                scale.y = size;
            }
            sprite.localScale = scale;
        }
    }
}
