/*
 * Waits until a battle is over and then sends the done event. It checks on entering the state and
 * again on each update. It keeps waiting while the enemy ship-count lookup succeeds with a count
 * above zero, or while the per-frame cache holds any projectile or beam.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("...")]
    public class WaitForBattleEnd : FsmStateAction
    {
        public FsmEvent done;

        public override void OnEnter()
        {
            Check();
        }

        public override void OnUpdate()
        {
            Check();
        }

        private void Check()
        {
            int numOfShips;
            float duration;
            string message;
            var success = GetPlayerDataItem.GetData(Ownership.Owner.Enemy, GetPlayerDataItem.Item.ShipCount, out numOfShips, out duration, false, out message);
            var hasEnemyShips = numOfShips > 0;
            // If the lookup fails, the ship count is not trusted, and the decision falls to the
            // projectile check alone.
            if (success && hasEnemyShips)
                return;


            var hasProjectiles =
                    PerFrameCache.FindProjectiles(p => p != null).Count > 0 ||
                    PerFrameCache.FindBeams(b => b != null).Count > 0;

            if (hasProjectiles)
                return;

            // Projectiles and beams still in flight hold off the end, so their last hits land
            // before done is sent.
            Fsm.Event(done);
            Finish();
        }
    }
}
