/*
 * Describes one perk that a player can pick, and applies it to a PlayerData. Its resource effects
 * come either from fixed add… amounts or from a Randomizer of distributions, chosen by
 * useRandomizer. Crew, extra modules and module replacements are drawn from Pool entries via
 * TakeRandomPrefab, each draw picking independently. BuildEffects produces the matching menu text
 * from the same fields, with the menu-string fields overriding the generated lines.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SOLRETOR
{
    /// <summary>
    /// Defines everything that will be given to PlayerData when it chooses the perk.
    /// Defines text that will be displayed in the perk selection menu.
    /// </summary>
    public class Perk : MonoBehaviour
    {
        public string displayName = "Perk";
        public Sprite menuSprite;
        public string description;
        public int repCost = 1;
        /// <summary>
        /// Fixed amounts used only when useRandomizer is false; a zero skips both the change and
        /// its menu line.
        /// </summary>
        public int addCredits;
        public int addFuel;
        public int addExplosives;
        public int addOrganics;
        public int addExotics;
        public int addSynthetics;
        public int addMetals;

        /// <summary>
        /// Each Pool entry adds exactly one crewmember, drawn at random from that pool.
        /// </summary>
        public Pool[] extraCrew;
        public string extraCrewMenuString;

        public Pool[] extraModules;
        public string extraModulesMenuString;

        public ModuleReplacement[] moduleReplacements;
        public string moduleReplacementMenuString;

        /// <summary>
        /// Switches both TakeRepAndApplyEffects and BuildEffects from the fixed add… fields to
        /// randomizerResources and randomizerMenuStrings.
        /// </summary>
        public bool useRandomizer;
        public string[] randomizerMenuStrings;
        public Randomizer randomizerResources;

        /// <summary>
        /// Applies resources first, then crew, module replacements and extra modules to pd.Ship, in
        /// that order. It always returns true.
        /// </summary>
        public bool TakeRepAndApplyEffects(PlayerData pd)
        {
            if (!useRandomizer)
            {
                if (addCredits != 0)
                {
                    // Credits are changed directly, with a reason appended to
                    // creditsChangeReasons; the other resources take their reason through Add.
                    pd.Credits += addCredits;
                    pd.creditsChangeReasons.Add("perk");
                }

                if (addFuel != 0)
                    pd.Fuel.Add(addFuel, "perk");

                if (addExplosives != 0)
                    pd.Explosives.Add(addExplosives, "perk");

                if (addOrganics != 0)
                    pd.Organics.Add(addOrganics, "perk");

                if (addExotics != 0)
                    pd.Exotics.Add(addExotics, "perk");

                if (addSynthetics != 0)
                    pd.Synthetics.Add(addSynthetics, "perk");

                if (addMetals != 0)
                    pd.Metals.Add(addMetals, "perk");
            }
            else
            {
                // Credits are drawn once and applied only if non-zero, matching the fixed path's
                // credit handling.
                int creds = randomizerResources.credits.GetRandomInt();

                if (creds != 0)
                {
                    pd.Credits += creds;
                    pd.creditsChangeReasons.Add("perk");
                }

                // In the randomized path every resource is passed to Add, even when its draw is
                // zero.
                pd.Fuel.Add(randomizerResources.fuel.GetRandomInt(), "perk");
                pd.Organics.Add(randomizerResources.organics.GetRandomInt(), "perk");
                pd.Explosives.Add(randomizerResources.explosives.GetRandomInt(), "perk");
                pd.Exotics.Add(randomizerResources.exotics.GetRandomInt(), "perk");
                pd.Synthetics.Add(randomizerResources.synthetics.GetRandomInt(), "perk");
                pd.Metals.Add(randomizerResources.metals.GetRandomInt(), "perk");
            }

            if (extraCrew.Length > 0)
            {
                foreach (var poolItem in extraCrew)
                {
                    // A fresh random prefab is drawn per pool, so two pools that share prefabs can
                    // still yield different crewmembers.
                    var cmGo = poolItem.TakeRandomPrefab();
                    var inst = Object.Instantiate(cmGo);
                    var buyableCrew = inst.GetComponent<BuyableCrewmember>();
                    buyableCrew.AssignToShip(pd.Ship);
                }
            }

            // BEWARE: Module replacements and extra modules doesn't work too well (yet). Module naming is wrong in such
            // cases and this is the reason why module slot names reference module by instantiating "module" prefab.

            if (moduleReplacements.Length > 0)
                ApplyModuleReplacePerkEffectsToShip(pd.Ship);

            // Runs after replacements, so modules added here are not candidates for replacement.
            if (extraModules.Length > 0)
                ApplyExtraModuleEffects(pd.Ship);
            
            return true;
        }

        /// <summary>
        /// Each ModuleReplacement runs in two passes: first over prefabs not yet spawned by
        /// AddModulesToShip components, then over modules already instantiated under the ship's
        /// slot roots.
        /// </summary>
        private void ApplyModuleReplacePerkEffectsToShip(Ship ship)
        {
            var addModulesScripts = ship.GetComponents<AddModulesToShip>();

            foreach (var moduleReplacement in moduleReplacements)
            {
                // Counts matches from both passes for this replacement entry; zero triggers the
                // error log at the end.
                int replaced = 0;

                // Replace prefabs that are yet to be instantiated
                foreach (var amtsScript in addModulesScripts)
                {
                    for (int i = 0; i < amtsScript.modulePrefabs.Count; i++)
                    {
                        if (amtsScript.modulePrefabs[i] == moduleReplacement.oldModulePrefab)
                        {
                            // Each matching slot draws its own random prefab, so two identical old
                            // modules may receive different new ones.
                            amtsScript.modulePrefabs[i] =
                                moduleReplacement.newModule.TakeRandomPrefab().GetComponent<ModuleData>();
                            replaced++;
                        }
                    }
                }

                // Replace instantiated prefabs
                foreach (Transform child in ship.transform)
                {
                    // Only direct children of the ship are checked, so slot roots nested deeper
                    // are not visited.
                    if (child.tag == "Module slot root")
                    {
                        bool valid = false;
                        var moduleTransform = child.Find("module");

                        if (moduleTransform != null)
                        {
                            var moduleInstanting = moduleTransform.GetComponent<Instantiate>();

                            if (moduleInstanting != null)
                            {
                                // A slot counts as set up when it has a "module" child with an
                                // Instantiate component, even if that component's prefab does not
                                // match.
                                valid = true;
                                if (moduleInstanting.prefab != null &&
                                    moduleInstanting.prefab == moduleReplacement.oldModulePrefab.gameObject)
                                {
                                    // The old instance is destroyed before the prefab is swapped
                                    // and re-instantiated, so the slot ends with only the new
                                    // module.
                                    moduleInstanting.DoDestroy();
                                    moduleInstanting.prefab = moduleReplacement.newModule.TakeRandomPrefab();
                                    moduleInstanting.DoInstantiate();
                                    replaced++;
                                }
                            }
                        }

                        if (!valid)
                        {
                            Debug.LogError("Place for module " + child +
                                           " not properly set up. Missing child with name \"module\"");
                        }
                    }
                }


                // Checked per replacement entry, so one entry with no match logs an error even
                // when other entries succeeded.
                if (replaced <= 0)
                    Debug.LogError("Perk prefab " + this.name +
                                   ": modulesReplacements not properly set up or it can not be applied to ship: " +
                                   ship.name);
            }
        }

        /// <summary>
        /// Each pool entry gives one random module prefab, which is sent to cargo. A null prefab, a
        /// prefab without ModuleData, or a failed cargo placement all log the same error, and the
        /// loop then moves on to the next entry.
        /// </summary>
        private void ApplyExtraModuleEffects(Ship ship)
        {
            foreach (var poolItem in extraModules)
            {
                bool success = false;

                var moduleGo = poolItem.TakeRandomPrefab();
                if (moduleGo != null)
                {
                    var moduleScript = moduleGo.GetComponent<ModuleData>();
                    if (moduleScript != null)
                    {
                        success = AddModulesToShip.InstantiateAndPutToCargo(ship, moduleScript);
                    }
                }

                if (!success)
                {
                    Debug.LogError("Perk prefab " + this.name +
                                   ": extraModules pool not properly set up or there is no usable cargo container on ship");
                }
            }
        }

        /// <summary>
        /// Builds one line per effect in the same order of checks as TakeRepAndApplyEffects, then
        /// joins the lines with the separator.
        /// </summary>
        public string BuildEffects(string separator = "\n")
        {
            var res = new List<string>();
            if (!useRandomizer)
            {
                // The "+0;-#" format puts a plus sign on positive values and keeps the minus on
                // negatives: 5 gives "+5 credits", -3 gives "-3 credits".
                if (addCredits != 0)
                    res.Add(string.Format("{0:+0;-#} credits", addCredits));

                if (addFuel != 0)
                    res.Add(string.Format("{0:+0;-#} fuel", addFuel));

                if (addExplosives != 0)
                    res.Add(string.Format("{0:+0;-#} explosives", addExplosives));

                if (addOrganics != 0)
                    res.Add(string.Format("{0:+0;-#} organics", addOrganics));

                if (addExotics != 0)
                    res.Add(string.Format("{0:+0;-#} exotics", addExotics));

                if (addSynthetics != 0)
                    res.Add(string.Format("{0:+0;-#} synthetics", addSynthetics));

                if (addMetals != 0)
                    res.Add(string.Format("{0:+0;-#} metals", addMetals));
            }
            else
            {
                // With the randomizer, the configured strings are shown verbatim, since the actual
                // amounts are only known when the perk is applied.
                res.AddRange(randomizerMenuStrings);
            }

            // An empty or null custom string falls back to a count, e.g. two replacement entries
            // give "Replace 2 modules".
            if (moduleReplacements.Length > 0)
                res.Add(!string.IsNullOrEmpty(moduleReplacementMenuString)
                    ? moduleReplacementMenuString
                    : "Replace " + moduleReplacements.Length + " modules");

            if (extraModules.Length > 0)
                res.Add(!string.IsNullOrEmpty(extraModulesMenuString)
                    ? extraModulesMenuString
                    : "Add " + extraModules.Length + " modules");

            if (extraCrew.Length > 0)
                res.Add(!string.IsNullOrEmpty(extraCrewMenuString)
                    ? extraCrewMenuString
                    : "Add " + extraCrew.Length + " crewmembers");

            return string.Join(separator, res.ToArray());
        }

        [System.Serializable]
        public class Pool
        {
            public GameObject[] prefabs;
            public GameObjectCollection prefabPool;

            /// <summary>
            /// The prefabs array takes precedence; prefabPool is used only when that array is null
            /// or empty. Random.Range with int bounds excludes the maximum, so the index runs from
            /// 0 to Length-1. Returns null when both sources are empty.
            /// </summary>
            public GameObject TakeRandomPrefab()
            {
                if (prefabs != null && prefabs.Length > 0)
                    return prefabs[Random.Range(0, prefabs.Length)];

                if (prefabPool != null && prefabPool.gameObjects != null && prefabPool.gameObjects.Length > 0)
                    return prefabPool.gameObjects[Random.Range(0, prefabPool.gameObjects.Length)];

                return null;
            }
        }

        [System.Serializable]
        public class ModuleReplacement
        {
            /// <summary>
            /// Matched by reference against pending ModuleData prefabs, and by its gameObject
            /// against Instantiate.prefab on spawned slots.
            /// </summary>
            public ModuleData oldModulePrefab;
            public Pool newModule;
        }

        [System.Serializable]
        public class Randomizer
        {
            public ProbabilityDistribution credits;
            public ProbabilityDistribution fuel;
            public ProbabilityDistribution explosives;
            public ProbabilityDistribution organics;
            public ProbabilityDistribution exotics;
            public ProbabilityDistribution synthetics;
            public ProbabilityDistribution metals;
        }
    }
}
