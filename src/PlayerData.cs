/*
 * Tracks one owner's run statistics, reputation, credits and change-reason logs, and works out
 * that owner's resources and ship figures on demand. Six PlayerResource objects are built lazily
 * on first access, each with delegates that pick the owner's active, unpacked, container-holding
 * modules. The ship figures are recomputed on every read from the owner's Ship and modules, which
 * are found through PerFrameCache. Update advances the play-time counter and trims the reason logs
 * each frame, and Save and Load move the counters and resource surpluses to and from an ES2 file
 * named after the given prefix.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SOLRETOR
{
	/// <summary>
	/// Ownership is required because every lookup below is keyed by Ownership.GetOwner().
	/// </summary>
	[RequireComponent(typeof(Ownership))]
	public class PlayerData : MonoBehaviourExtended, IPrimaryLoadSave {
		
		public float realTimePassed = 0.0f;
		public float distanceTravelled = 0.0f;
		public int battlesSurvived = 0;
		public int shipsDestroyed = 0;
		public int modulesFound = 0;
		public int planetsVisited = 0;
		public int RepPoints = 10;
		public int Credits = 0;
		/// <summary>
		/// Reason logs are trimmed in Update, so only the most recent entries are kept.
		/// </summary>
		public List<string> crewChangeReasons = new List<string>();
		public List<string> creditsChangeReasons = new List<string>();
		public List<string> repPointsChangeReasons = new List<string>();
		
		/// <summary>
		/// Fetched through the component cache, so repeated reads do not search the GameObject
		/// again.
		/// </summary>
		public Ownership Ownership {
			get { return GetCachedComponent<Ownership>(true); }
		}
		
		/// <summary>
		/// Looked up by owner through PerFrameCache on every read, so a changed owner is picked up
		/// right away.
		/// </summary>
		public StarmapShip StarmapShip {
			get { return PerFrameCache.FindStarmapShip(Ownership.GetOwner()); }
		}
		
		public Ship Ship {
			get { return PerFrameCache.FindShip(Ownership.GetOwner()); }
		}
		
		public int ShipCount {
			get { return PerFrameCache.FindShips(Ownership.GetOwner()).Count; }
		}
		
		/// <summary>
		/// Only Regular crewmembers of this owner count, and null entries are skipped, so other
		/// crew types never add to the total.
		/// </summary>
		public int CrewCount {
			get {
				var owner = Ownership.GetOwner();
				return PerFrameCache.FindCrewmembers(c => c != null && c.type == Crewmember.Type.Regular && c.Ownership.GetOwner() == owner).Count;
			}
		}
		
		/// <summary>
		/// Built on first read only. The owner is captured in the module filter at that moment, so
		/// a later change of owner does not reach this resource. Modules count only when they are
		/// unpacked, inside a container, owned by that owner, and active and enabled.
		/// </summary>
		public PlayerResource Fuel {
			get {
				if (fuel == null) {
					var owner = Ownership.GetOwner();
					fuel = new PlayerResource(
						"Fuel",
						m => m != null && !m.IsPackedForStoring && m.Container != null && m.Ownership.GetOwner() == owner && m.isActiveAndEnabled,
						c => c.Fuel,
						c => c.MaxFuel,
						(c, v) => c.Fuel = v,
						c => c.AddOneFuel(),
						c => c.TakeOneFuel()
					);
					// Surplus is tracked only when the owner is Me, the local player.
					fuel.TrackSurplus = owner == Ownership.Owner.Me;
				}
				return fuel;
			}
		}
		
		public PlayerResource Organics {
			get {
				if (organics == null) {
					var owner = Ownership.GetOwner();
					organics = new PlayerResource(
						"Organics",
						m => m != null && !m.IsPackedForStoring && m.Container != null && m.Ownership.GetOwner() == owner && m.isActiveAndEnabled,
						c => c.Organics,
						c => c.MaxOrganics,
						(c, v) => c.Organics = v,
						c => c.AddOneOrganics(),
						c => c.TakeOneOrganics()
					);
					organics.TrackSurplus = owner == Ownership.Owner.Me;
				}
				return organics;
			}
		}
		
		public PlayerResource Explosives {
			get {
				if (explosives == null) {
					var owner = Ownership.GetOwner();
					explosives = new PlayerResource(
						"Explosives",
						m => m != null && !m.IsPackedForStoring && m.Container != null && m.Ownership.GetOwner() == owner && m.isActiveAndEnabled,
						c => c.Explosives,
						c => c.MaxExplosives,
						(c, v) => c.Explosives = v,
						c => c.AddOneExplosives(),
						c => c.TakeOneExplosives()
					);
					explosives.TrackSurplus = owner == Ownership.Owner.Me;
				}
				return explosives;
			}
		}
		
		public PlayerResource Exotics {
			get {
				if (exotics == null) {
					var owner = Ownership.GetOwner();
					exotics = new PlayerResource(
						"Exotics",
						m => m != null && !m.IsPackedForStoring && m.Container != null && m.Ownership.GetOwner() == owner && m.isActiveAndEnabled,
						c => c.Exotics,
						c => c.MaxExotics,
						(c, v) => c.Exotics = v,
						c => c.AddOneExotics(),
						c => c.TakeOneExotics()
					);
					exotics.TrackSurplus = owner == Ownership.Owner.Me;
				}
				return exotics;
			}
		}
		
		public PlayerResource Synthetics {
			get {
				if (synthetics == null) {
					var owner = Ownership.GetOwner();
					synthetics = new PlayerResource(
						"Synthetics",
						m => m != null && !m.IsPackedForStoring && m.Container != null && m.Ownership.GetOwner() == owner && m.isActiveAndEnabled,
						c => c.Synthetics,
						c => c.MaxSynthetics,
						(c, v) => c.Synthetics = v,
						c => c.AddOneSynthetics(),
						c => c.TakeOneSynthetics()
					);
					synthetics.TrackSurplus = owner == Ownership.Owner.Me;
				}
				return synthetics;
			}
		}
		
		public PlayerResource Metals {
			get {
				if (metals == null) {
					var owner = Ownership.GetOwner();
					metals = new PlayerResource(
						"Metals",
						m => m != null && !m.IsPackedForStoring && m.Container != null && m.Ownership.GetOwner() == owner && m.isActiveAndEnabled,
						c => c.Metals,
						c => c.MaxMetals,
						(c, v) => c.Metals = v,
						c => c.AddOneMetals(),
						c => c.TakeOneMetals()
					);
					metals.TrackSurplus = owner == Ownership.Owner.Me;
				}
				return metals;
			}
		}
		
		/// <summary>
		/// Reading this builds any resource that has not been built yet. It is true as soon as any
		/// one of the six surpluses is above zero.
		/// </summary>
		public bool HasResourceSurplus {
			get { return Fuel.Surplus > 0 || Organics.Surplus > 0 || Explosives.Surplus > 0 || Exotics.Surplus > 0 || Synthetics.Surplus > 0 || Metals.Surplus > 0; }
		}
		
		/// <summary>
		/// Counts every unpacked owned module whether or not it is working, which gives the figure
		/// the ship could reach.
		/// </summary>
		public float MetersPerFuelUnit {
			get {
				var owner = Ownership.GetOwner();
				return Ship.Sum(m => (m != null && !m.IsPackedForStoring && m.Ownership.GetOwner() == owner), m => m.metersPerFuelUnitAdd);
			}
		}
		
		/// <summary>
		/// Counts only working modules, then lets the world rules scale the sum at the starmap
		/// ship's position. If there are no rules or no starmap ship, the raw sum is returned.
		/// </summary>
		public float CurrentMetersPerFuelUnit {
			get {
				var owner = Ownership.GetOwner();
				var realValue = Ship.Sum(m => (m != null && !m.IsPackedForStoring && m.Ownership.GetOwner() == owner && m.IsWorking), m => m.metersPerFuelUnitAdd);
				var rules = Space.WorldRules.Instance;
				var ship = StarmapShip;
				if (rules != null && ship != null) {
					return rules.FuelConsumptionMultiplier(ship.transform.position, realValue);
				} else {
					return realValue;
				}
			}
		}
		
		public float StarmapSpeed {
			get {
				var owner = Ownership.GetOwner();
				return Ship.Sum(m => (m != null && !m.IsPackedForStoring && m.Ownership.GetOwner() == owner), m => m.starmapSpeedAdd);
			}
		}
		
		/// <summary>
		/// Returns 0 unless the owner has an unpacked Engine module somewhere. That engine does not
		/// have to be working. Once it exists, speed is the sum over all working modules, including
		/// any that are not engines.
		/// </summary>
		public float CurrentStarmapSpeed {
			get {
				var owner = Ownership.GetOwner();
				var haveEngine = PerFrameCache.FindModule(m => m != null && m.type == ModuleData.Type.Engine && !m.IsPackedForStoring && m.Ownership.GetOwner() == owner) != null;
				if (!haveEngine) {
					return 0.0f;
				} else {
					return Ship.Sum(m => (m != null && !m.IsPackedForStoring && m.Ownership.GetOwner() == owner && m.IsWorking), m => m.starmapSpeedAdd);
				}
			}
		}
		
		/// <summary>
		/// The hull's own bonus is added to the module sum. For example, a hull value of 10 and
		/// modules giving 5 and 15 make 30. The Ship property is looked up again on each use.
		/// </summary>
		public int AsteroidDeflectionPercent {
			get {
				var owner = Ownership.GetOwner();
				return (Ship != null ? Ship.asteroidDeflectionPercentAdd : 0) + Ship.Sum(m => (m != null && !m.IsPackedForStoring && m.Ownership.GetOwner() == owner), m => m.asteroidDeflectionPercentAdd);
			}
		}
		
		/// <summary>
		/// Like AsteroidDeflectionPercent, but only working modules are added to the hull value.
		/// </summary>
		public int CurrentAsteroidDeflectionPercent {
			get {
				var owner = Ownership.GetOwner();
				return (Ship != null ? Ship.asteroidDeflectionPercentAdd : 0) + Ship.Sum(m => (m != null && !m.IsPackedForStoring && m.Ownership.GetOwner() == owner && m.IsWorking), m => m.asteroidDeflectionPercentAdd);
			}
		}
		
		public int SectorRadarRange {
			get {
				var owner = Ownership.GetOwner();
				return (Ship != null ? Ship.sectorRadarRangeAdd : 0) + Ship.Sum(m => (m != null && !m.IsPackedForStoring && m.Ownership.GetOwner() == owner), m => m.sectorRadarRangeAdd);
			}
		}
		
		/// <summary>
		/// Returns 0 unless the owner has an unpacked LongRangeSensor module, working or not. The
		/// result is widened to float.
		/// </summary>
		public float CurrentSectorRadarRange {
			get {
				var owner = Ownership.GetOwner();
				var haveLongRangeSensor = PerFrameCache.FindModule(m => m != null && m.type == ModuleData.Type.LongRangeSensor && !m.IsPackedForStoring && m.Ownership.GetOwner() == owner) != null;
				if (!haveLongRangeSensor) {
					return 0.0f;
				} else {
					// As in the other figures, a missing ship contributes zero to the hull part.
					return (Ship != null ? Ship.sectorRadarRangeAdd : 0) + Ship.Sum(m => (m != null && !m.IsPackedForStoring && m.Ownership.GetOwner() == owner && m.IsWorking), m => m.sectorRadarRangeAdd);
				}
			}
		}
		
		public int StarmapRadarRange {
			get {
				var owner = Ownership.GetOwner();
				return (Ship != null ? Ship.starmapRadarRangeAdd : 0) + Ship.Sum(m => (m != null && !m.IsPackedForStoring && m.Ownership.GetOwner() == owner), m => m.starmapRadarRangeAdd);
			}
		}
		
		/// <summary>
		/// Adds the hull range to the working modules' ranges, then passes the sum through the
		/// world rules' radar multiplier at the starmap ship's position when both exist.
		/// </summary>
		public float CurrentStarmapRadarRange {
			get {
				var owner = Ownership.GetOwner();
				var realValue = (Ship != null ? Ship.starmapRadarRangeAdd : 0) + Ship.Sum(m => (m != null && !m.IsPackedForStoring && m.Ownership.GetOwner() == owner && m.IsWorking), m => m.starmapRadarRangeAdd);
				var rules = Space.WorldRules.Instance;
				var ship = StarmapShip;
				if (rules != null && ship != null) {
					return rules.RadarRangeMultiplier(ship.transform.position, realValue);
				} else {
					return realValue;
				}
			}
		}
		
		/// <summary>
		/// The hull value is added to the largest module value rather than to a sum. For example, a
		/// hull value of 1 and modules with 2 and 3 give 1 + 3 = 4.
		/// </summary>
		public int StarmapStealthDetectionLevel {
			get {
				var owner = Ownership.GetOwner();
				return (Ship != null ? Ship.starmapStealthDetectionLevelMax : 0) + Ship.Max(m => (m != null && !m.IsPackedForStoring && m.Ownership.GetOwner() == owner), m => m.starmapStealthDetectionLevelMax);
			}
		}
		
		public int CurrentStarmapStealthDetectionLevel {
			get {
				var owner = Ownership.GetOwner();
				return (Ship != null ? Ship.starmapStealthDetectionLevelMax : 0) + Ship.Max(m => (m != null && !m.IsPackedForStoring && m.Ownership.GetOwner() == owner && m.IsWorking), m => m.starmapStealthDetectionLevelMax);
			}
		}
		
		/// <summary>
		/// These six fields back the lazily built resource properties above. They stay null until
		/// the property is first read.
		/// </summary>
		private PlayerResource fuel;
		private PlayerResource organics;
		private PlayerResource explosives;
		private PlayerResource exotics;
		private PlayerResource synthetics;
		private PlayerResource metals;
		
		public static int MAX_CREW_SAFETY_LIMIT = 99;
		
		/// <summary>
		/// Set in the inspector. When it is false, Save writes nothing and returns false.
		/// </summary>
		[SerializeField]
		private bool isSaveable = true;
		
		public bool IsSaveable {
			get { return isSaveable; }
		}
		
		/// <summary>
		/// Passes the owner, the optional list and the field selector to
		/// ResourceConsumer.SumSpeeds. The other consumption and production getters work the same
		/// way with their own field.
		/// </summary>
		public float GetRecentFuelConsumptionSpeed(List<ResourceConsumer> list = null) {
			return ResourceConsumer.SumSpeeds(Ownership.GetOwner(), list, rc => rc.fuelConsumptionSpeed);
		}
		
		/// <summary>
		/// Production counterpart, summed through ResourceProducer.SumSpeeds with the owner and the
		/// fuel field.
		/// </summary>
		public float GetRecentFuelProductionSpeed(List<ResourceProducer> list = null) {
			return ResourceProducer.SumSpeeds(Ownership.GetOwner(), list, rp => rp.fuelProductionSpeed);
		}
		
		public float GetRecentOrganicsConsumptionSpeed(List<ResourceConsumer> list = null) {
			return ResourceConsumer.SumSpeeds(Ownership.GetOwner(), list, rc => rc.organicsConsumptionSpeed);
		}
		
		public float GetRecentOrganicsProductionSpeed(List<ResourceProducer> list = null) {
			return ResourceProducer.SumSpeeds(Ownership.GetOwner(), list, rp => rp.organicsProductionSpeed);
		}
		
		public float GetRecentExplosivesConsumptionSpeed(List<ResourceConsumer> list = null) {
			return ResourceConsumer.SumSpeeds(Ownership.GetOwner(), list, rc => rc.explosivesConsumptionSpeed);
		}
		
		public float GetRecentExplosivesProductionSpeed(List<ResourceProducer> list = null) {
			return ResourceProducer.SumSpeeds(Ownership.GetOwner(), list, rp => rp.explosivesProductionSpeed);
		}
		
		public float GetRecentExoticsConsumptionSpeed(List<ResourceConsumer> list = null) {
			return ResourceConsumer.SumSpeeds(Ownership.GetOwner(), list, rc => rc.exoticsConsumptionSpeed);
		}
		
		public float GetRecentExoticsProductionSpeed(List<ResourceProducer> list = null) {
			return ResourceProducer.SumSpeeds(Ownership.GetOwner(), list, rp => rp.exoticsProductionSpeed);
		}
		
		public float GetRecentSyntheticsConsumptionSpeed(List<ResourceConsumer> list = null) {
			return ResourceConsumer.SumSpeeds(Ownership.GetOwner(), list, rc => rc.syntheticsConsumptionSpeed);
		}
		
		public float GetRecentSyntheticsProductionSpeed(List<ResourceProducer> list = null) {
			return ResourceProducer.SumSpeeds(Ownership.GetOwner(), list, rp => rp.syntheticsProductionSpeed);
		}
		
		public float GetRecentMetalsConsumptionSpeed(List<ResourceConsumer> list = null) {
			return ResourceConsumer.SumSpeeds(Ownership.GetOwner(), list, rc => rc.metalsConsumptionSpeed);
		}
		
		public float GetRecentMetalsProductionSpeed(List<ResourceProducer> list = null) {
			return ResourceProducer.SumSpeeds(Ownership.GetOwner(), list, rp => rp.metalsProductionSpeed);
		}
		
		
		/// <summary>
		/// Unscaled delta time is used, so this counter keeps running when Time.timeScale is slowed
		/// or set to zero.
		/// </summary>
		private void Update() {
			realTimePassed += Time.unscaledDeltaTime;
			// Every resource is read here, so all six are built on the first frame.
			Fuel.PruneChangeReasons(30, 10);
			Organics.PruneChangeReasons(30, 10);
			Explosives.PruneChangeReasons(30, 10);
			Exotics.PruneChangeReasons(30, 10);
			Synthetics.PruneChangeReasons(30, 10);
			Metals.PruneChangeReasons(30, 10);
			// At most 10 of the oldest entries are dropped per frame once a log is over 30. For
			// example, 31 entries become 21, and a log of 50 takes two frames to fall to 30.
			if (crewChangeReasons.Count > 30) {
				crewChangeReasons.RemoveRange(0, 10);
			}
			if (creditsChangeReasons.Count > 30) {
				creditsChangeReasons.RemoveRange(0, 10);
			}
			if (repPointsChangeReasons.Count > 30) {
				repPointsChangeReasons.RemoveRange(0, 10);
			}
		}

		/// <summary>
		/// The tag strings must match the ones read in Load, since values are read back by tag.
		/// </summary>
		public bool Save(string prefix) {
			if (!IsSaveable) return false;
			// The disposing using block closes the writer after the explicit Save call.
			using (var writer = ES2Writer.Create(prefix + ".txt")) {
				writer.Write(realTimePassed, "realTimePassed");
				writer.Write(distanceTravelled, "distanceTravelled");
				writer.Write(battlesSurvived, "battlesSurvived");
				writer.Write(shipsDestroyed, "shipsDestroyed");
				writer.Write(modulesFound, "modulesFound");
				writer.Write(planetsVisited, "planetsVisited");
				writer.Write(RepPoints, "repPoints");
				writer.Write(Credits, "credits");
				// Only the surplus of each resource is stored. The module amounts themselves are
				// not written here.
				writer.Write(Fuel.Surplus, "fuelSurplus");
				writer.Write(Organics.Surplus, "organicsSurplus");
				writer.Write(Explosives.Surplus, "explosivesSurplus");
				writer.Write(Exotics.Surplus, "exoticsSurplus");
				writer.Write(Synthetics.Surplus, "syntheticsSurplus");
				writer.Write(Metals.Surplus, "metalsSurplus");
				writer.Save();
			}
			return true;
		}

		/// <summary>
		/// Does not check IsSaveable, so it reads the file whatever that flag is set to.
		/// </summary>
		public void Load(string prefix, IPrefabFinder pf) {
			using (var reader = ES2Reader.Create(prefix + ".txt")) {
				realTimePassed = reader.Read<float>("realTimePassed");
				distanceTravelled = reader.Read<float>("distanceTravelled");
				battlesSurvived = reader.Read<int>("battlesSurvived");
				shipsDestroyed = reader.Read<int>("shipsDestroyed");
				modulesFound = reader.Read<int>("modulesFound");
				planetsVisited = reader.Read<int>("planetsVisited");
				RepPoints = reader.Read<int>("repPoints");
				Credits = reader.Read<int>("credits");
				// Reading the Fuel property here builds the resource if needed, capturing the
				// owner as it is at load time, before the surplus is restored.
				Fuel.RestoreState(reader.Read<int>("fuelSurplus"));
				Organics.RestoreState(reader.Read<int>("organicsSurplus"));
				Explosives.RestoreState(reader.Read<int>("explosivesSurplus"));
				Exotics.RestoreState(reader.Read<int>("exoticsSurplus"));
				Synthetics.RestoreState(reader.Read<int>("syntheticsSurplus"));
				Metals.RestoreState(reader.Read<int>("metalsSurplus"));
			}
		}

		public void Link(GoLinkerParams p) {
		}
	}
}
