/*
 * Stocks a space station: trade goods, repair, crew and module settings are inspector fields. On
 * Start, a shop that was not loaded from a save instantiates crew and modules from pools, prices
 * them and assigns them to itself. IsSellingCrew and IsSellingModule check whether a Buyable is a
 * direct child of the matching container. Save and Load persist only displayName. Load also sets
 * wasLoaded, so it has to run before Start to keep spawning from happening.
 */
using UnityEngine;

using P = SOLRETOR.PlaymakerAction;

namespace SOLRETOR.Space {
	public class Shop : MonoBehaviour, ILoadSave {
		/// <summary>
		/// Set by Load; when true, Start returns at once and spawns nothing.
		/// </summary>
		private bool wasLoaded = false;

		public string displayName;

		public bool fuelStation = true;
		public int fuelAvailable = 500;
		public int fuelCapacity = 1000;
		public int fuelBuyPrice = 3;
		public int fuelSellPrice = 2;
		public bool organicsStation = true;
		public int organicsAvailable = 200;
		public int organicsCapacity = 100;
		public int organicsBuyPrice = 4;
		public int organicsSellPrice = 3;
		public bool explosivesStation = true;
		public int explosivesAvailable = 50;
		public int explosivesCapacity = 50;
		public int explosivesBuyPrice = 6;
		public int explosivesSellPrice = 5;
		public bool exoticsStation = false;
		public int exoticsAvailable = 50;
		public int exoticsCapacity = 50;
		public int exoticsBuyPrice = 6;
		public int exoticsSellPrice = 5;
		public bool syntheticsStation = false;
		public int syntheticsAvailable = 50;
		public int syntheticsCapacity = 50;
		public int syntheticsBuyPrice = 6;
		public int syntheticsSellPrice = 5;
		public bool metalsStation = false;
		public int metalsAvailable = 50;
		public int metalsCapacity = 50;
		public int metalsBuyPrice = 6;
		public int metalsSellPrice = 5;

		public bool repairStation = false;
		public int healthPointPrice = 2;

		public bool crewStation = false;
		public Crewmember[] crew;
		public int crewPoolTakeMin;
		public int crewPoolTakeMax;
		public bool crewPoolAllowDuplicates;
		public GameObjectCollection crewPool;
		public Transform buyableCrewContainer;

		public bool moduleStation = false;
		public ModuleData[] modules;
		public int modulePoolTakeMin;
		public int modulePoolTakeMax;
		public bool modulePoolAllowDuplicates;
		public GameObjectCollection modulePool;
		public int moduleCommissionFeeMin;
		public int moduleCommissionFeeMax = 100;
		[Range(0, 100)]
		public float moduleDamagePercentMin;
		[Range(0, 100)]
		public float moduleDamagePercentMax;

		public Transform buyableModulesContainer;

		/// <summary>
		/// Picks a label from the first flag that matches, checked in order: fuel plus repair, fuel
		/// alone, a non-empty crew array, repair alone, else a generic name. It reads crew.Length,
		/// so crew must not be null once fuelStation is false.
		/// </summary>
		public string GetName() {
			if (fuelStation && repairStation) {
				return "Maintenance station";
			}
			if (fuelStation) {
				return "Fuel market";
			}
			if (fuelStation) {
				return "Fuel station";
			}
			if (crew.Length > 0) {
				return "Mercenary station";
			}
			if (repairStation) {
				return "Repair station";
			}
			return "Custom space station";
		}

		void Start() {
			if (wasLoaded) {
				return;
			}

			if (crewStation) {
				// Random.Range on ints excludes its upper bound, so adding one makes
				// crewPoolTakeMax reachable; for example, min 1 and max 3 picks 1, 2 or 3.
				var numToTake = Random.Range(crewPoolTakeMin, crewPoolTakeMax + 1);

				// A roll of zero or less means take the whole array: with min and max both 0, the
				// count becomes crew.Length.
				var spawnedCrew = P.InstantiateFromPool.DoIt(
					resourceFolder: null,
					prefabPoolPrefab: crewPool,
					prefabPool: System.Array.ConvertAll<Crewmember, GameObject>(crew, c => c.gameObject),
					count: (numToTake > 0) ? numToTake : crew.Length,
					allowDuplicates: crewPoolAllowDuplicates
				);

				foreach (var cgo in spawnedCrew) {
					// Spawned objects without BuyableCrewmember are logged and skipped, so fewer
					// may end up on sale than the count asked for.
					var crewmember = cgo.GetComponent<BuyableCrewmember>();
					if (crewmember == null) {
						Debug.LogError("Shop " + gameObject + " tries to sell crewmember that is not Buyable. Ignoring " + cgo);
						continue;
					}

					// init crew
					var inits = cgo.GetComponents(typeof(IAutoInit));
					// Runs Init on each IAutoInit component, so the crewmember is set up before
					// AssignToStore offers it.
					foreach (var init in inits) {
						(init as IAutoInit).Init();
					}

					// Crew carry no commission fee, unlike modules below.
					crewmember.shopCommissionFee = 0;

					crewmember.AssignToStore(this);
				}
			}

			if (moduleStation) {
				// Same inclusive roll as for crew; zero or less takes the whole modules array.
				var numToTake = Random.Range(modulePoolTakeMin, modulePoolTakeMax + 1);

				var spawnedModules = P.InstantiateFromPool.DoIt(
					resourceFolder: null,
					prefabPoolPrefab: modulePool,
					prefabPool: System.Array.ConvertAll<ModuleData, GameObject>(modules, m => m.gameObject),
					count: (numToTake > 0) ? numToTake : modules.Length,
					allowDuplicates: modulePoolAllowDuplicates
				);

				foreach (var moduleGo in spawnedModules) {
					var module = moduleGo.GetComponent<BuyableModule>();
					if (module == null) {
						Debug.LogError("Shop " + gameObject + " tries to sell module that is not Buyable. Ignoring " + moduleGo);
						continue;
					}

					// The fee is an inclusive integer from moduleCommissionFeeMin to
					// moduleCommissionFeeMax; the defaults give 0 to 100.
					module.shopCommissionFee = Random.Range(moduleCommissionFeeMin, moduleCommissionFeeMax + 1);
					// Float Random.Range includes both ends, so damage of 10 to 30 leaves health
					// between 70 and 90 percent.
					module.SetHealthToPercent(100 - Random.Range(moduleDamagePercentMin, moduleDamagePercentMax));

					module.AssignToStore(this);
				}
			}
		}

		public bool IsSellingModule(Buyable b) {
			if (b == null) {
				return false;
			}
			var bt = b.transform;
			// Only direct children of the container are compared, not deeper descendants.
			foreach (Transform child in buyableModulesContainer) {
				if (child == bt) {
					return true;
				}
			}
			return false;
		}

		public bool IsSellingCrew(Buyable b) {
			if (b == null) {
				return false;
			}
			var bt = b.transform;
			foreach (Transform child in buyableCrewContainer) {
				if (child == bt) {
					return true;
				}
			}
			return false;
		}

		public bool Save(string filePrefix) {
			// Writes its own file, named from the prefix plus .Shop.txt. Stock, prices and the
			// spawned goods are not written here.
			using (var writer = ES2Writer.Create(filePrefix + ".Shop.txt")) {
				writer.Write(displayName, "displayName");

				writer.Save();
			}

			return true;
		}

		public void Load(string filePrefix, IPrefabFinder pf) {
			using (var reader = ES2Reader.Create(filePrefix + ".Shop.txt")) {
				// Set before reading, so a later Start skips spawning even if the read fails.
				wasLoaded = true;

				displayName = reader.Read<string>("displayName");
			}
		}

		/// <summary>
		/// Empty: the shop saves no references that need linking after load.
		/// </summary>
		public void Link(GoLinkerParams p) { }
	}
}
