/*
 * Describes one ship module: its inspector-set stats and passive bonuses, its health, power and
 * crew state, and whether it is packed into storage. Derived flags such as RequestsPower,
 * IsWorking and the Enough* checks combine health, operator spots, power and resource consumers.
 * Update uses IsWorking to toggle a SelfCombustible and destroys the object once health reaches
 * zero. Ready points live in a PlayMaker FSM float variable rather than a field, so reload times
 * and status text read them through the FSM. PackForStoring and UnpackForStoring are mirror
 * images, and Load reapplies packing and defers FSM linking by one frame.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using SOLRETOR;

namespace SOLRETOR {
	[RequireComponent(typeof(Ownership))]
	[RequireComponent(typeof(Selectable))]
	public class ModuleData : MonoBehaviourExtended, IHasDisplayName, IFireDamageReceiver, IPowerConsumer, IPrimaryLoadSave, IHoverMessageHandlers, ISelectHandler
	{
		/// <summary>
		/// Unity serializes enum fields as their integer values, so renumbering an existing member
		/// changes what prefabs already set to it.
		/// </summary>
		public enum Type
		{
			None=0,
			Weapon=1,
			Engine=3,
			LongRangeSensor=5,
			Bridge=7,
			ShieldGen=8,
			Warp=9,
			Reactor=10,
			Medbay=11,
			Jammer=12,
			Nuke=14,
			MaterialsConverter=15,
			Fighter=16,
			Container=17,
			StorageContainer=19,
			Cryosleep=20,
			Dronebay=21,
			OrganicsGen=22,
			PassiveCombatSensor=23,
			PassiveECM=24,
			CombatSensor=25,
			Integrity=26,
			InternalDecoy=30,
			ExternalDecoy=31,
			Other=100,
		}

		public GameObject inStorageVisualizer;
		public Type type=Type.None;
		public string displayName;
		[Multiline]
		public string description;
		public Sprite icon;
		public string iconHoverText;
		public Sprite image;
		public string actionName;
		public string targetedActionName;
		/// <summary>
		/// Healthy requires health to equal maxHealth exactly, so both must be set consistently in
		/// the inspector.
		/// </summary>
		public int health = 10;
		public int maxHealth;
		/// <summary>
		/// ApplyFireDamage scales damage by 1 - fireResistance: 0.5 halves the accumulation rate
		/// and 1 stops it entirely.
		/// </summary>
		[Range(0,1)]
		public float fireResistance = 0.5f;
		public int scrapGetFuel;
		public int scrapGetOrganics;
		public int scrapGetExplosives;
		public int scrapGetExotics;
		public int scrapGetSynthetics;
		public int scrapGetMetals;
		public int powerConsumed;
		public int powerPriority;
		[Range(0,100)]
		public int deflectionPercent;
		public CrewAssignmentSpot[] operatorSpots;
		public CrewAssignmentSpot[] repairSpots;
		[Header("Passive effects")]
		public int maxHealthAdd;
		public int maxShieldAdd;
		public float metersPerFuelUnitAdd;
		public float starmapSpeedAdd;
		public int asteroidDeflectionPercentAdd;
		public int dodgePercentAdd;
		public int toHitPercentAdd;
		public int sectorRadarRangeAdd;
		public int starmapRadarRangeAdd;
		public int starmapStealthDetectionLevelMax;
		[Header("Active effects (use/fire/warp/etc button)")]
		public float readyPointsPerReload;
		/// <summary>
		/// Not serialized by Unity; Save and Load persist autoOn and turnedOn through the savegame
		/// writer instead.
		/// </summary>
		[NonSerialized]
		public bool autoOn=false;
		[NonSerialized]
		public bool turnedOn=true;
		/// <summary>
		/// When false, Save writes nothing and returns false.
		/// </summary>
		[SerializeField]
		private bool isSaveable=true;

		/// <summary>
		/// Set in Awake from a child named "status visualizers"; stays null if there is no such
		/// child.
		/// </summary>
		private GameObject statusVisualizers;
		/// <summary>
		/// Collected including inactive children, so packing and unpacking can reach obstacles
		/// whose objects are switched off.
		/// </summary>
		private PolyNavObstacle[] navObstacles;
		private bool isPowered;
		public GameObject explosionPrefab;
		private bool lastInStorage;
		/// <summary>
		/// Holds fractional fire damage until more than one whole point has built up.
		/// </summary>
		private float dmgBuffer = 0;


		public bool IsPackedForStoring { get; private set; }
		
		public string DisplayName { get { return displayName; }}
		public bool IsSaveable { get { return isSaveable; }}
		public PlayMakerFSM Fsm { get { return this.GetCachedComponent<PlayMakerFSM>(true); }}
		public BuyableModule BuyableModule { get { return this.GetCachedComponent<BuyableModule>(true); }}
		private SelfCombustible SelfCombustible { get { return this.GetCachedComponent<SelfCombustible>(true); }}
		// ResourceConsumer can also be attached to turrets etc
		public ResourceConsumer ResourceConsumer { get { return this.GetCachedComponent<ResourceConsumer>(true); }}
		// Comps in 'parent ship ModuleData' not taken into account
		private Ship Ship { get { return this.GetCachedComponentInParent<Ship>(false); }}

		public int PowerConsumed { get { return powerConsumed; }}
		public int PowerPriority { get { return powerPriority; }}
		/// <summary>
		/// Power is not requested while the module is off, stored, damaged, unmanned or short of
		/// explosives, so such a module never counts as lacking power.
		/// </summary>
		public bool RequestsPower { get { return turnedOn && !IsPackedForStoring && Healthy && EnoughOps && EnoughExplosives; }}
		/// <summary>
		/// A module that consumes no power always reads as powered, whatever was assigned.
		/// </summary>
		public bool IsPowered { get { return powerConsumed <= 0 || isPowered; } set { isPowered = value; }}
		/// <summary>
		/// Reactors get an on/off toggle even though they consume no power.
		/// </summary>
		public bool UsesTurnedOn { get { return powerConsumed > 0 || type == Type.Reactor; }}
		public bool UsesAutoOn { get { return type == Type.Weapon; }}


		void Awake()
		{
			Transform t;
			t = transform.Find("status visualizers");
			statusVisualizers = (t == null) ? null : t.gameObject;

			// Children are inactive if the module is stored
			// This disables the PolyNav obstacle components of all the tiles
			navObstacles = GetComponentsInChildren<PolyNavObstacle>(true);

			// IsPackedForStoring is still false here, so this hides the storage visual; Load shows
			// it again later by calling PackForStoring.
			if (inStorageVisualizer != null)
				inStorageVisualizer.SetActive(IsPackedForStoring);

			// Fsm is dereferenced without a check, so a PlayMakerFSM must be present on this
			// object by Awake.
			var iv = Fsm.FsmVariables.FindFsmFloat("ready points per reload");;
			if (iv != null)
				iv.Value = readyPointsPerReload;
		}


		public WeaponModule Weapon { get { return this.GetCachedComponent<WeaponModule>(true); }}
		public BridgeModule Bridge { get { return this.GetCachedComponent<BridgeModule>(true); }}
		public ShieldModule ShieldGen { get { return this.GetCachedComponent<ShieldModule>(true); }}
		public WarpModule Warp { get { return this.GetCachedComponent<WarpModule>(true); }}
		public ReactorModule Reactor { get { return this.GetCachedComponent<ReactorModule>(true); }}
		public MedbayModule Medbay { get { return this.GetCachedComponent<MedbayModule>(true); }}
		public NukeModule Nuke { get { return this.GetCachedComponent<NukeModule>(true); }}
		public MaterialsConverterModule MaterialsConverter { get { return this.GetCachedComponent<MaterialsConverterModule>(true); }}
		public StorageModule Storage { get { return this.GetCachedComponent<StorageModule>(true); }}
		public OrganicsGenModule OrganicsGen { get { return this.GetCachedComponent<OrganicsGenModule>(true); }}
		public ContainerModule Container { get { return this.GetCachedComponent<ContainerModule>(true); }}

		public int Health { get { return health; } set { health = value; }}
		public int MaxHealth { get { return maxHealth; }}
		public bool HasReadyPoints { get { return !(Fsm.FsmVariables.FindFsmFloat("ready points") == null); }}
		public float ReadyPoints {
			get {
				var v = Fsm.FsmVariables.FindFsmFloat("ready points");
				return v == null ? 0 : v.Value;
			}
			set {
				var v = Fsm.FsmVariables.FindFsmFloat("ready points");
				if (v != null)
					v.Value = value;
				else
					Debug.LogWarning("Trying to set \"ready points\" to " + value + " on " +
					                 Fsm.gameObject.name + ", but FSM doesn't have that var");
			}
		}
		public float ReadyPointsPerReload {
			get {
				var v = Fsm.FsmVariables.FindFsmFloat("ready points per reload");
				return v == null ? 0 : v.Value;
			}
			set {
				Fsm.FsmVariables.GetFsmFloat("ready points per reload").Value = value;
			}
		}
		/// <summary>
		/// Ready points count down to ready; a missing FSM variable reads as 0, so such a module is
		/// always ready.
		/// </summary>
		public bool IsReadyToUse { get { return ReadyPoints <= 0; }}
		/// <summary>
		/// IsWorking ignores turnedOn; IsActuallyWorking adds it.
		/// </summary>
		public bool IsWorking { get { return Healthy && EnoughOps && IsPowered && EnoughExplosives && !IsPackedForStoring; }}
		public bool IsActuallyWorking { get { return turnedOn && IsWorking; }}
		public bool Healthy { get { return Health == MaxHealth; }}
		public bool EnoughPower { get { return IsPowered || !RequestsPower; }}
		public int CurrentOpsCount { get { return CrewAssignmentSpot.CountCrew(operatorSpots); }}
		public float CurrentOpsSkillSum { get { return CrewAssignmentSpot.SumCrewSkills(operatorSpots, c => c.EffectiveSkillOperate); }}
		/// <summary>
		/// One operator is enough to work, while AllOpsPresent needs every spot filled: with 3
		/// spots and 1 crew, EnoughOps is true and AllOpsPresent is false.
		/// </summary>
		public bool EnoughOps { get { return operatorSpots.Length == 0 || CurrentOpsCount > 0; }}
		public bool AllOpsPresent { get { return operatorSpots.Length == 0 || CurrentOpsCount >= operatorSpots.Length; }}
		public bool EnoughRepairers { get { return true; }}
		/// <summary>
		/// Each resource check passes when there is no consumer or it doesn't use that resource;
		/// otherwise every check relies on the same RecentDidConsume flag.
		/// </summary>
		public bool EnoughFuel { get { var rc = ResourceConsumer; return rc == null || rc.fuelConsumptionSpeed <= 0 || rc.RecentDidConsume;	}}
		public bool EnoughOrganics { get { var rc = ResourceConsumer; return rc == null || rc.organicsConsumptionSpeed <= 0 || rc.RecentDidConsume;	}}
		public bool EnoughExplosives {
			get {
				if (type != Type.Weapon) {
					var rc = ResourceConsumer;
					return rc == null || rc.explosivesConsumptionSpeed <= 0 || rc.RecentDidConsume;
				}
				else {
					// Weapons compare the parent ship's explosives with the cost of one shot; a
					// weapon without a parent ship always passes.
					var ship = Ship;
					return ship == null || ship.Explosives >= Weapon.explosivesPerShot;
				}
			}
		}
		public bool EnoughExotics { get { var rc = ResourceConsumer; return rc == null || rc.exoticsConsumptionSpeed <= 0 || rc.RecentDidConsume; }}
		public bool EnoughSynthetics { get { var rc = ResourceConsumer; return rc == null || rc.syntheticsConsumptionSpeed <= 0 || rc.RecentDidConsume; }}
		public bool EnoughMetals { get { var rc = ResourceConsumer; return rc == null || rc.metalsConsumptionSpeed <= 0 || rc.RecentDidConsume; }}


		/// <summary>
		/// Sentinel returned when nobody is assigned; GetStatusString detects it with
		/// Mathf.Approximately.
		/// </summary>
		private const float MAX_TIME_VALUE=9999;


		void Update()
		{
			if (SelfCombustible != null) {
				// IsWorking is false while stored, so this also keeps combustion off for packed
				// modules.
				var shouldBeWorking = IsWorking;
				if (SelfCombustible.enabled != shouldBeWorking)
					SelfCombustible.enabled = shouldBeWorking;
			}

			// Destruction happens here rather than in ApplyFireDamage, so any code that lowers
			// health to 0 triggers the explosion, log line and Destroy on the next Update.
			if (health <= 0) {
				if (explosionPrefab != null) {
					var expl = GameObject.Instantiate(explosionPrefab);
					expl.transform.position = transform.position;
				}
				SOLRETOR.UI.StarmapLogPanelUI.AddLine(SOLRETOR.UI.StarmapLogPanelUI.MsgType.Bad, displayName + " destroyed");
				GameObject.Destroy(gameObject);
			}
		}


		public void PackForStoring()
		{
			// Note: don't use SetActive(bool) as that creates a "disable immediately" in FSM

			Selectable.enabled = false;

			var coll = GetCachedComponent<Collider2D>(true);
			if (coll != null)
				coll.enabled = false;

			if (statusVisualizers != null)
				statusVisualizers.SetActive(false);

			// Obstacles are deactivated before the renderer scan, so GetComponentsInChildren,
			// which skips inactive objects, leaves their renderers untouched.
			foreach (var t in navObstacles)
				t.gameObject.SetActive(false);
			SpriteRenderer[] srs = GetComponentsInChildren<SpriteRenderer>();
			foreach (var sr in srs) {
				if (sr.gameObject.activeSelf)
					sr.enabled = false;
			}

			// Disable particles on children (mainly git thruster)
			var pss = GetComponentsInChildren<ParticleSystem>();
			foreach (var ps in pss) {
				// emission is a module struct whose setters write through to the particle system,
				// so assigning enabled on the local copy takes effect.
				var emission = ps.emission;
				if (ps.gameObject.activeSelf)
					emission.enabled = false;
			}

			if (inStorageVisualizer != null)
				inStorageVisualizer.gameObject.SetActive(true);

			var hoverAndSelect = GetCachedComponent<ShipPartHoverAndSelect>(true);
			if (hoverAndSelect != null)
				hoverAndSelect.enabled = false;

			var sc = GetCachedComponent<SelfCombustible>(false);
			if (sc != null)
				sc.enabled = false;

			// Set last; RequestsPower, IsWorking and GetStatusString read this flag.
			IsPackedForStoring = true;
		}

		public void UnpackForStoring()
		{
			// Note: don't use SetActive(bool) as that creates a "disable immediately" in FSM

			Selectable.enabled = true;

			var coll = GetCachedComponent<Collider2D>(true);
			if (coll != null)
				coll.enabled = true;

			if (statusVisualizers != null)
				statusVisualizers.SetActive(true);

			// Reactivating obstacles first means the renderer scan below finds and enables their
			// sprites too.
			foreach (var t in navObstacles)
				t.gameObject.SetActive(true);
			SpriteRenderer[] srs = GetComponentsInChildren<SpriteRenderer>();
			foreach (var sr in srs) {
				if (sr.gameObject.activeSelf)
					sr.enabled = true;
			}

			// Enable particles on children (mainly git thruster)
			var pss = GetComponentsInChildren<ParticleSystem>();
			foreach (var ps in pss) {
				var emission = ps.emission;
				if (ps.gameObject.activeSelf)
					emission.enabled = true;
			}

			if (inStorageVisualizer != null)
				inStorageVisualizer.gameObject.SetActive(false);

			var hoverAndSelect = GetCachedComponent<ShipPartHoverAndSelect>(true);
			if (hoverAndSelect != null)
				hoverAndSelect.enabled = true;

			var sc = GetCachedComponent<SelfCombustible>(false);
			// Enabled unconditionally; the next Update resets it to match IsWorking.
			if (sc != null)
				sc.enabled = true;

			IsPackedForStoring = false;
		}

		public Ownership Ownership { get { return this.GetCachedComponent<Ownership>(true); }}
		public Selectable Selectable { get { return this.GetCachedComponent<Selectable>(true); }}

		// from IFireDamageReceiver
		public void ApplyFireDamage(float intensity)
		{
			// Note: this seems to work badly if the object is destroyed or disabled, need to reset the buffer
			if (dmgBuffer > 1.0f) {
				// At most one health point is removed per call, and health is clamped at 0 so
				// Update can then destroy the module.
				health = Mathf.Max(health-1, 0);
				dmgBuffer -= 1.0f;
			}

			// Example: resistance 0.5, intensity 2 and deltaTime 0.02 add 0.02 per call, so about
			// 51 calls pass before the buffer exceeds 1 and a point is lost.
			dmgBuffer += Mathf.Clamp01(1f-fireResistance) * intensity * Time.deltaTime;
		}

		public float CalculateReadyTime()
		{
			// Example: 6 ready points with operator skills 1.5 + 1.5 gives 6 / 3 = 2 seconds; with
			// no operators the sentinel is returned.
			var sum = CurrentOpsSkillSum;
			return (sum == 0) ? MAX_TIME_VALUE : (ReadyPoints / sum);
		}


		public float CalculateRepairTime()
		{
			var sum = CrewAssignmentSpot.SumCrewSkills(repairSpots, c => c.EffectiveSkillRepair);
			// The integer health gap is divided by a float skill sum: maxHealth 10, health 4 and a
			// repair skill sum of 2 give 3.0 seconds.
			return (sum == 0) ? MAX_TIME_VALUE : ((MaxHealth - Health) / sum);
		}


		// Call this only from main thread since some statuses call component methods
		public string GetStatusString()
		{
			StringBuilder str = new StringBuilder(100);

			// Branches are checked in priority order: storage, damage, reloading or shield
			// charging, power off, missing requirements, then ready. Only the first match is
			// reported, and the text uses rich-text color tags.
			if (IsPackedForStoring) {
				str.Append("In storage");
			}
			else if (!Healthy) {
				var repairTime = CalculateRepairTime();
				if (Mathf.Approximately(repairTime, MAX_TIME_VALUE))
					str.Append("<color=red>Broken, but no repairers</color>");
				else
					str.AppendFormat("<color=red>Repaired in {0:0.0}s</color>", repairTime);
			}
			else if (ReadyPoints > 0 || type == Type.ShieldGen) {
				// Shield generators always take this branch, so their charging state is shown even
				// when ready points are 0.
				var reloadTime = CalculateReadyTime();
				if (Mathf.Approximately(reloadTime, MAX_TIME_VALUE))
					str.Append("<color=yellow>Operational, but no crew</color>");
				else {
					switch (type) {
					case ModuleData.Type.ShieldGen: {
						var shield = ShieldGen.ShipShield;
						if (shield != null) {
							if (shield.ShieldPoints < shield.MaxShieldPoints)
								str.AppendFormat("<color=yellow>New shield point in {0:0.0}s</color>", reloadTime);
							else
								str.Append("<color=lime>Shield fully charged</color>");
						}
						else
							str.Append("<color=red>Module not installed on ship, not generating shield points</color>");
					}
						break;
					default:
						str.AppendFormat("<color=yellow>Ready in {0:0.0}s</color>", reloadTime);
						break;
					}
				}
			}
			else if (!turnedOn)
				str.Append("<color=yellow>Power off</color>");
			else if (!EnoughOps || !EnoughExplosives || !EnoughPower) {
				// Lists each missing requirement after "Lacks:", in a fixed order.
				str.Append("<color=red>Lacks: ");
				if (!EnoughOps)
					str.Append("crew ");
				if (!EnoughExplosives)
					str.Append("ammo ");
				if (!EnoughPower)
					str.Append("power");
				if (!Healthy)
					str.Append("HP");
				str.Append("</color>");
			}
			else {
				switch (type) {
				// Decoys get an empty status when nothing else applies.
				case Type.InternalDecoy:
				case Type.ExternalDecoy:
					break;
				default:
					str.Append("<color=lime>Ready/operational</color>");
					break;
				}
			}

			return str.ToString();
		}


		public bool Save(string filePrefix)
		{
			if (!IsSaveable)
				return false;
			// Key names must match the ones read back in Load.
			using (var writer = ES2Writer.Create(filePrefix + ".txt")) {
				writer.Write(transform, "transform");
				writer.Write(Health, "health");
				writer.Write(IsPackedForStoring, "inStorage");
				writer.Write(turnedOn, "turnedOn");
				writer.Write(autoOn, "autoOn");

				// FSM variables and the object's other saveable components are stored alongside
				// this file, sharing the same prefix.
				SavegameManager.SaveFsm(writer, Fsm);
				SavegameManager.SaveSecondaryComponents(filePrefix, gameObject);
				writer.Save();
			}
			return true;
		}


		public void Load(string filePrefix, IPrefabFinder pf)
		{
			using (var reader = ES2Reader.Create(filePrefix + ".txt")) {
				reader.ReadComponent("transform", gameObject);
				Health = reader.Read<int>("health");
				IsPackedForStoring = reader.Read<bool>("inStorage");
				turnedOn = reader.Read<bool>("turnedOn");
				autoOn = reader.Read<bool>("autoOn");
				// Reapplies the packed visuals, because Awake shows the unpacked state.
				if(IsPackedForStoring) {
					PackForStoring();
				}

				GoLinkerParams glp = SavegameManager.LoadFsm(reader, Fsm, pf);
				// The FSM data is loaded now, but linking it waits one frame through RunNextFrame.
				SolretorUtil.RunNextFrame(this, Link, glp);
				SavegameManager.LoadSecondaryComponents(filePrefix, gameObject, pf);
			}
		}

		// Links Fsm to its variables. This must be delayed to next frame because it internally uses Update()
		public void Link(GoLinkerParams p)
		{
			SavegameManager.LinkFsm(p, Fsm);
		}




		public void OnHoverEnter()
		{
			// Plays nothing when no UIAudioPlayer instance exists.
			SOLRETOR.UI.UIAudioPlayer p = SOLRETOR.UI.UIAudioPlayer.Instance;
			if (p != null) {
				p.PlayOneShot(p.defaultModuleHover);
			}
		}

		public void OnHoverExit()
		{
		}

		public void OnSelect(BaseEventData eventData)
		{
			SOLRETOR.UI.UIAudioPlayer p = SOLRETOR.UI.UIAudioPlayer.Instance;
			if (p != null) {
				p.PlayOneShot(p.defaultModuleSelect);
			}
		}

	}
}
