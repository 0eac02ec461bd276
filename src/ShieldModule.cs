/*
 * Sets its module's maxShieldAdd while the module is powered (zero otherwise) and regenerates the
 * ship's shield one point at a time. Crew operate the module faster unless its owner is jammed by
 * an enemy.
 */
using UnityEngine;

namespace SOLRETOR
{
	[RequireComponent(typeof(ModuleData))]
	public class ShieldModule : MonoBehaviourExtended
	{
		public int maxShieldAdd;

		private CrewOperatesModule[] cachedCrewOps;
		public bool LastIsJammedByEnemy { get; protected set; }
		public float rpToRegenShieldPoint = 1.0f;

		public float speedMultiplierIfNotJammed = 100.0f;

		private bool firstTime = true;

		private ModuleData Module {
			get {
				return this.GetCachedComponent<ModuleData>();
			}
		}

		void Awake()
		{
			// One cached entry per operator spot, in the same order, so Update can change each
			// operator's speed without lookups.
			cachedCrewOps = new CrewOperatesModule[Module.operatorSpots.Length];
			for( int i = 0; i < Module.operatorSpots.Length; ++i ) {
				cachedCrewOps[i] = Module.operatorSpots[i].GetCachedComponent<CrewOperatesModule>();
			}

			shield = ShipShield;
		}

		public Shield ShipShield {
			get {
				var s = this.GetCachedComponentInParent<Ship>();
				return s != null ? s.shield : null;
			}
		} // ShipShield

		Shield shield;

		void Update()
		{
			// While the enemy jams, crew operate the module at normal speed only
			bool isJammed = WarpModule.IsJammedByEnemy(Module.Ownership.GetOwner());
			// Writes speed multipliers only when the jam state changes; firstTime forces a write
			// on the first frame, since LastIsJammedByEnemy starts false.
			if( LastIsJammedByEnemy != isJammed || firstTime ) {
				foreach( var crewOp in cachedCrewOps ) {
					crewOp.speedMultiplier = isJammed ? 1 : speedMultiplierIfNotJammed;
				}
				LastIsJammedByEnemy = isJammed;
				firstTime = false;
			}

			Module.maxShieldAdd = Module.IsPowered ? maxShieldAdd : 0;

			shield = ShipShield;
			// When ReadyPoints is zero or below, one point is added, capped at the maximum, and
			// ReadyPoints is refilled to rpToRegenShieldPoint.
			if( shield != null && Module.ReadyPoints <= 0 ) {
				// Shield recharge
				shield.ShieldPoints = Mathf.Min(shield.ShieldPoints + 1, shield.MaxShieldPoints);
				Module.ReadyPoints = rpToRegenShieldPoint; // Once each 'rp', allow storage of shieldpoint
			}
		}
	} // class ShieldModule
} // namespace SOLRETOR
