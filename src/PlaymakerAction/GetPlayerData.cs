/*
 * Reads one owner's player data into FSM variables: ship health and shield, resource totals,
 * credits, reputation points and elapsed time. The onEnter, onExit and everyFrame flags decide
 * when GetData runs: on entering the state, on leaving it, each frame, or any mix of these. Each
 * variable is written only when it is bound, so unused outputs are skipped.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("Stores PlayerData values in variables")]
    public class GetPlayerData : FsmStateAction
    {
        [ObjectType(typeof(Ownership.Owner))]
        public FsmEnum ownership = new FsmEnum { Value = Ownership.Owner.Me };

        [UIHint(UIHint.Variable)]
        public FsmInt storeHealth;

        [UIHint(UIHint.Variable)]
        public FsmInt storeShield;

        [UIHint(UIHint.Variable)]
        public FsmInt storeFuel;

        [UIHint(UIHint.Variable)]
        public FsmInt storeCrew;

        [UIHint(UIHint.Variable)]
        public FsmInt storeOrganics;

        [UIHint(UIHint.Variable)]
        public FsmInt storeExplosives;

        [UIHint(UIHint.Variable)]
        public FsmInt storeExotics;

        [UIHint(UIHint.Variable)]
        public FsmInt storeSynthetics;

        [UIHint(UIHint.Variable)]
        public FsmInt storeMetals;

        [UIHint(UIHint.Variable)]
        public FsmInt storeCredits;

        [UIHint(UIHint.Variable)]
        public FsmInt storeRepPoints;

        [UIHint(UIHint.Variable)]
        public FsmFloat storeGameTimeElapsed;

        public bool onEnter = true;
        public bool onExit;
        public bool everyFrame;

        public override void Reset()
        {
            storeHealth = null;
            storeShield = null;
            storeFuel = null;
            storeCrew = null;
            storeOrganics = null;
            storeExplosives = null;
            storeExotics = null;
            storeSynthetics = null;
            storeMetals = null;
            storeCredits = null;
            storeRepPoints = null;
            onEnter = true;
            onExit = false;
            everyFrame = false;
        }

        public override void OnEnter()
        {
            // When onEnter is off, the action neither reads nor finishes here, so it stays active
            // and can still read each frame or on exit.
            if (onEnter)
            {
                GetData();
                // Finishing after a single read stops OnUpdate; with everyFrame set, the action
                // stays active and keeps refreshing.
                if (!everyFrame)
                {
                    Finish();
                }
            }
        }

        /// <summary>
        /// On exit, the data is read without finishing, which captures the values as they are when
        /// the state ends.
        /// </summary>
        public override void OnExit()
        {
            if (onExit)
            {
                GetData();
            }
        }

        public override void OnUpdate()
        {
            if (everyFrame)
            {
                GetData();
            }
        }

        void GetData()
        {
            var pd = PerFrameCache.FindPlayerData((Ownership.Owner) ownership.Value);
            // Without player data for this owner, every variable keeps its previous value.
            if (pd == null)
            {
                return;
            }
            var ship = pd.Ship;
            if (!storeHealth.IsNone)
            {
                // With no ship, health reads as 0 instead of keeping an old value.
                storeHealth.Value = ship != null ? ship.Health : 0;
            }
            if (!storeShield.IsNone)
            {
                // A ship without a shield also reports 0 shield points.
                storeShield.Value = ship != null && ship.HasShield ? ship.shield.ShieldPoints : 0;
            }
            if (!storeFuel.IsNone)
            {
                // Fuel and the other resources are read through their Total property, while
                // credits and reputation points are read as plain values.
                storeFuel.Value = pd.Fuel.Total;
            }
            if (!storeCrew.IsNone)
            {
                storeCrew.Value = pd.CrewCount;
            }
            if (!storeOrganics.IsNone)
            {
                storeOrganics.Value = pd.Organics.Total;
            }
            if (!storeExplosives.IsNone)
            {
                storeExplosives.Value = pd.Explosives.Total;
            }
            if (!storeExotics.IsNone)
            {
                storeExotics.Value = pd.Exotics.Total;
            }
            if (!storeSynthetics.IsNone)
            {
                storeSynthetics.Value = pd.Synthetics.Total;
            }
            if (!storeMetals.IsNone)
            {
                storeMetals.Value = pd.Metals.Total;
            }
            if (!storeCredits.IsNone)
            {
                storeCredits.Value = pd.Credits;
            }
            if (!storeRepPoints.IsNone)
            {
                storeRepPoints.Value = pd.RepPoints;
            }
            if (!storeGameTimeElapsed.IsNone)
            {
                storeGameTimeElapsed.Value = pd.realTimePassed;
            }
        }
    }
}
