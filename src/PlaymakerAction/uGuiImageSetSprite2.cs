/*
 * Sets the sprite of a uGUI Image on the owner object and can restore the earlier sprite when the
 * state exits. OnEnter finds the Image and, only if resetOnExit is set, records its current
 * sprite. It then applies the sprite, either once or again on each update when everyFrame is set.
 * OnExit puts the recorded sprite back.
 */
using HutongGames.PlayMaker;
using UnityEngine.UI;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("Sets the source image sprite of a UGui Image component.")]
    public class uGuiImageSetSprite2 : FsmStateAction
    {
        [RequiredField]
        [CheckForComponent(typeof(Image))]
        [Tooltip("The GameObject with the Image ui component.")]
        public FsmOwnerDefault gameObject;

        [RequiredField]
        [Tooltip("The source sprite of the UGui Image component.")]
        [ObjectType(typeof(Sprite))]
        public FsmObject sprite;

        [Tooltip("Reset when exiting this state.")]
        public bool resetOnExit;

        public bool everyFrame;

        private Image image;
        private Sprite originalSprite;

        public override void OnEnter()
        {
            var go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go != null)
            {
                // If the target or its Image is missing, image stays null, and every later call
                // does nothing.
                image = go.GetComponent<Image>();

                if (image != null && resetOnExit)
                {
                    originalSprite = image.sprite;
                }
            }

            SetSprite(sprite);

            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            SetSprite(sprite);
        }

        private void SetSprite(FsmObject so)
        {
            // Anything that is not a Sprite, including a None variable, resolves to null. The
            // Image is then cleared rather than left unchanged.
            var sprite = so != null && !so.IsNone && so.Value is Sprite ? (Sprite)so.Value : null;

            if (image != null)
            {
                // The null check reads the field, not the parameter. When the field holds no
                // value, the Image is set to no sprite.
                image.sprite = this.sprite.Value == null ? null : sprite;
            }
        }

        public override void OnExit()
        {
            if (image != null && resetOnExit)
            {
                // The recorded sprite is restored here, even if it was null when the state was
                // entered.
                image.sprite = originalSprite;
            }
        }
    }
}
