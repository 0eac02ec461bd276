/*
 * Moves the player ship once when the state is entered. It prefers the destination stored in the
 * FSM variables of the source warp gate. Otherwise it falls back to the destination field.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("Makes warp")]
    public class WarpAction : FsmStateAction
    {
        [RequiredField]
        public FsmGameObject playerShip;
        public FsmGameObject sourceWarpGate;
        public FsmGameObject destination;

        public override void Reset()
        {
            playerShip = null;
            sourceWarpGate = null;
            destination = null;
        }

        public override void OnEnter()
        {
            //just to be sure
            Finish();

            // GetComponent returns the first PlayMakerFSM on the gate, and that FSM must define a
            // GameObject variable named "destination".
            var sourceGate = sourceWarpGate.Value != null ? sourceWarpGate.Value.GetComponent<PlayMakerFSM>() : null;
            var gateDestination = sourceGate != null ? sourceGate.FsmVariables.FindFsmGameObject("destination") : null;
            if (gateDestination != null && gateDestination.Value != null)
            {
                playerShip.Value.transform.position = gateDestination.Value.transform.position;
                // The arrival gate becomes the new source gate, so the next warp starts from where
                // the ship now is.
                sourceWarpGate.Value = gateDestination.Value.gameObject;
            }
            else if (destination.Value != null)
            {
                playerShip.Value.transform.position = destination.Value.transform.position;
            }
        }
    }
}
