/*
 * Randomises a ship's stats and loot once, when the component starts. Each min/max field pair sets
 * the inclusive bounds for one Ship field, and RandomIntRange draws an integer from it. Health is
 * the one exception: it is drawn as a percentage of the ship's maximum health. The Ship is
 * required on the same GameObject and is looked up once through the static component cache.
 */
using UnityEngine;

namespace SOLRETOR
{
    /// <summary>
    /// RequireComponent makes sure the Ship that DoIt writes to is present.
    /// </summary>
    [RequireComponent(typeof(Ship))]
    public class GenShipStats : MonoBehaviourExtended
    {
        public int minMaxHealthAdd;
        public int maxMaxHealthAdd;

        [Range(0,100)]
        public float minHealthPercent;
        [Range(0,100)]
        public float maxHealthPercent;

        public int minAsteroidDeflectionPercentAdd;
        public int maxAsteroidDeflectionPercentAdd;

        public int minDodgePercentAdd;
        public int maxDodgePercentAdd;

        public int minToHitPercentAdd;
        public int maxToHitPercentAdd;

        public int minSectorRadarRangeAdd;
        public int maxSectorRadarRangeAdd;

        public int minStarmapRadarRangeAdd;
        public int maxStarmapRadarRangeAdd;

        public int minStarmapStealthDetectionLevelMax;
        public int maxStarmapStealthDetectionLevelMax;

        public int minLootCredits;
        public int maxLootCredits;
        public int minLootFuel;
        public int maxLootFuel;
        public int minLootOrganics;
        public int maxLootOrganics;
        public int minLootExplosives;
        public int maxLootExplosives;
        public int minLootExotics;
        public int maxLootExotics;
        public int minLootSynthetics;
        public int maxLootSynthetics;
        public int minLootMetals;
        public int maxLootMetals;

        // Use this for initialization
        void Start()
        {
            DoIt();
        }

        void DoIt()
        {
            // Stops before any Ship field changes if this component is disabled.
            if(!enabled)
                return;

            var ship = GetCachedComponent<Ship>(true);

            // This is assigned before Health is computed, so any effect it has on MaxHealth is
            // already applied when the percentage is taken.
            ship.MaxHealthAdd = RandomIntRange(minMaxHealthAdd, maxMaxHealthAdd);
            // Gives a float percentage scaled to MaxHealth, then rounded. For example, with a
            // 50–100 range, a roll of 75 and MaxHealth 200, this gives 0.75 × 200 = 150.
            ship.Health = Mathf.RoundToInt(Random.Range(minHealthPercent, maxHealthPercent) * 0.01f * ship.MaxHealth);

            ship.asteroidDeflectionPercentAdd = RandomIntRange(minAsteroidDeflectionPercentAdd, maxAsteroidDeflectionPercentAdd);
            ship.dodgePercentAdd = RandomIntRange(minDodgePercentAdd, maxDodgePercentAdd);
            ship.toHitPercentAdd = RandomIntRange(minToHitPercentAdd, maxToHitPercentAdd);
            ship.sectorRadarRangeAdd = RandomIntRange(minSectorRadarRangeAdd, maxSectorRadarRangeAdd);
            ship.starmapRadarRangeAdd = RandomIntRange(minStarmapRadarRangeAdd, maxStarmapRadarRangeAdd);
            ship.starmapStealthDetectionLevelMax = RandomIntRange(minStarmapStealthDetectionLevelMax, maxStarmapStealthDetectionLevelMax);

            ship.lootCredits = RandomIntRange(minLootCredits, maxLootCredits);
            ship.lootFuel = RandomIntRange(minLootFuel, maxLootFuel);
            ship.lootOrganics = RandomIntRange(minLootOrganics, maxLootOrganics);
            ship.lootExplosives = RandomIntRange(minLootExplosives, maxLootExplosives);
            ship.lootExotics = RandomIntRange(minLootExotics, maxLootExotics);
            ship.lootSynthetics = RandomIntRange(minLootSynthetics, maxLootSynthetics);
            ship.lootMetals = RandomIntRange(minLootMetals, maxLootMetals);
        }

        /// <summary>
        /// Returns a random integer between min and max with both ends included. If max is not
        /// greater than min, min is returned, so an equal or reversed pair never throws.
        /// </summary>
        int RandomIntRange(int min, int max)
        {
            if(max <= min)
                return min;

            // Unity's integer Random.Range excludes its upper bound, so max + 1 makes max
            // reachable. With 2 and 5 the result is one of 2, 3, 4 or 5.
            return Random.Range(min, max + 1);
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
