/*
 * Drives a warp module. Each frame it checks whether the owner's starmap ship is jammed; on the
 * first frame, or when that changes, it refills ready points if jammed and sets every operator's
 * speed multiplier. It also sets power use to zero for enemy-owned modules, reports whether a warp
 * is possible and prices a warp in fuel by distance.
 */
using UnityEngine;

namespace SOLRETOR
{
	public class WarpModule : MonoBehaviourExtended
	{
	private ModuleData Module { get { return GetCachedComponent<ModuleData>(); } }

	public float speedMultiplierIfNotJammed = 100;
	public float activationTime;
	public int activationFuel;
	public float metersPerOneFuel;

	private bool firstTime = true;

	private CrewOperatesModule[] cachedCrewOps;
	
	private int savedPowerConsumed;
	
	private void Awake()
	{		
		// One CrewOperatesModule is cached per operator spot, in spot order, once at Awake.
		cachedCrewOps = new CrewOperatesModule[Module.operatorSpots.Length];
		for (int i = 0; i < Module.operatorSpots.Length; i++)
			cachedCrewOps[i] = Module.operatorSpots[i].GetCachedComponent<CrewOperatesModule>();

		// Keeps the configured power use so it can be restored when the module stops being
		// enemy-owned.
		savedPowerConsumed = Module.powerConsumed;
	}

	public bool LastIsJammedByEnemy { get; protected set; }

	protected void Update()
	{
		bool isJam = IsJammedByEnemy(Module.Ownership.GetOwner());
		if (LastIsJammedByEnemy != isJam || firstTime)
		{
			if (isJam)
				Module.ReadyPoints = Module.readyPointsPerReload;

			foreach (CrewOperatesModule crewOp in cachedCrewOps)
				crewOp.speedMultiplier = isJam ? 1 : speedMultiplierIfNotJammed;

			LastIsJammedByEnemy = isJam;
			
			firstTime = false;
		}	
		
		Module.powerConsumed = Module.Ownership.GetOwner() == Ownership.Owner.Enemy ? 0 : savedPowerConsumed;
	}

	public static bool IsJammedByEnemy(Ownership.Owner owner)
	{
		// Enemy ships always count as jammed.
		if (owner == Ownership.Owner.Enemy) return true;

		StarmapShip myShip = PerFrameCache.FindStarmapShip(owner);
		// With no starmap ship found, the owner counts as not jammed.
		if (myShip == null) return false;
		
		Vector2 shipPosition = myShip.transform.position;
		// The ship is jammed when its position lies inside any collider on the jammer layer.
		Collider2D jammedByMarker = Physics2D.OverlapPoint(shipPosition, LayerMask.GetMask("Starmap warp jammer"));
		return jammedByMarker != null;
	}

	public bool CanWarpNow { get {
		// Readiness only matters while jammed; an unjammed, healthy, powered and crewed module can
		// warp at once.
		return Module.Healthy && Module.IsPowered && Module.EnoughOps && (Module.IsReadyToUse || !Module.Warp.LastIsJammedByEnemy);
	} }

	public int FuelCostForShipWarp(Vector3 sourcePos, Vector3 targetPos)
	{
		// Z is dropped so only the flat starmap distance counts.
		sourcePos.z = 0;
		targetPos.z = 0;
		float distance = Vector3.Distance(sourcePos, targetPos);
		
		// Zero metersPerOneFuel makes distance free. For example, 250 m at 100 m per fuel gives
		// ceil(2.5) = 3, plus activationFuel.
		int distanceFuelCost = metersPerOneFuel == 0 ? 0 : Mathf.CeilToInt(distance / metersPerOneFuel);
		return distanceFuelCost + activationFuel;
	}
	}
}
