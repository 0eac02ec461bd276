/*
 * Copies the menu sprite of the chosen owner's ship into an FSM object variable on entering the
 * state, then finishes at once. If the output is None, no PlayerData is found or the player has no
 * ship, the variable is left unchanged.
 */
using HutongGames.PlayMaker;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("...")]
    public class GetPlayerShipPicture : FsmStateAction
    {
        [ObjectType(typeof(Ownership.Owner))]
        public FsmEnum owner;
        
        [UIHint(UIHint.Variable)]
        public FsmObject storeMenuSprite;

        public override void OnEnter()
        {
            if (!storeMenuSprite.IsNone)
            {
                PlayerData data = PerFrameCache.FindPlayerData((Ownership.Owner) owner.Value);
                if (data != null)
                {
                    Ship ship = data.Ship;
                    if (ship != null)
                    {
                        storeMenuSprite.Value = ship.temporaryMenuData.sprite;
                    }
                }
            }
            Finish();
        }
    }
}
