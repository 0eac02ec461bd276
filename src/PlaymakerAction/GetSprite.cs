/*
 * Reads the sprite shown by a SpriteRenderer on the target object into an FSM object variable,
 * once on entering the state.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("...")]
    public class GetSprite : FsmStateAction
    {
        [Tooltip("The GameObject from which a sprite is taken from")]
        [CheckForComponent(typeof(Renderer))]
        public FsmOwnerDefault gameObject;
        
        [UIHint(UIHint.Variable)]
        [ObjectType(typeof(Sprite))]
        public FsmObject sprite;

        public override void Reset()
        {
            gameObject = null;
            sprite = null;
        }

        public override void OnEnter()
        {
            DoGetSprite();
            Finish();
        }

        void DoGetSprite()
        {
            // Resolves to the FSM's owner or to a specified object, depending on how gameObject is
            // set.
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go != null)
            {
                // When no object is resolved or it has no SpriteRenderer, sprite is left
                // unchanged.
                SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
                if (sr != null)
                {
                    sprite.Value = sr.sprite;
                }
            }
        }
    }
}
