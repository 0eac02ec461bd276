/*
 * Stores one randomly chosen sprite from the SpriteCollection on a given object, once on entering
 * the state, and then finishes.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("...")]
    public class GetRandomSpriteFromPool : FsmStateAction
    {
        [Tooltip("Pool prefab with SpriteCollection component")]
        [CheckForComponent(typeof(SpriteCollection))]
        public FsmGameObject spriteCollection;
        
        [UIHint(UIHint.Variable)]
        [ObjectType(typeof(Sprite))]
        public FsmObject storeSprite;

        public override void Reset()
        {
            spriteCollection = null;
            storeSprite = null;
        }

        public override void OnEnter()
        {
            DoGetSprite();
            Finish();
        }

        void DoGetSprite()
        {
            // Any missing piece leaves storeSprite unchanged: no object, an unbound output, no
            // SpriteCollection, or a null or empty sprites array.
            if (spriteCollection.Value == null || storeSprite.IsNone)
                return;
            var sc = spriteCollection.Value.GetComponent<SpriteCollection>();
            if (sc == null || sc.sprites == null || sc.sprites.Length <= 0)
                return;

            // The int overload of Random.Range excludes the upper bound, so with 3 sprites the
            // index is 0, 1 or 2.
            storeSprite.Value = sc.sprites[Random.Range(0, sc.sprites.Length)];
        }
    }
}
