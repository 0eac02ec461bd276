/*
 * Tints this sprite with darkenedColor while any unpacked Reactor module owned by
 * requireReactorOwner is selected. Otherwise it restores the color the sprite had at Start. The
 * search runs every frame through PerFrameCache.FindModule.
 */
using UnityEngine;


namespace SOLRETOR
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class DarkenWhenPowerManagement : MonoBehaviourExtended
    {
        public Ownership.Owner requireReactorOwner = Ownership.Owner.Me;
        public Color darkenedColor = new Color(0.3f, 0.3f, 0.3f);

        /// <summary>
        /// Captured once in Start. Both branches of Update set the color every frame, so any color
        /// set by other code after Start is overwritten.
        /// </summary>
        private Color normalColor;

        private SpriteRenderer SpriteRenderer => GetCachedComponent<SpriteRenderer>();

        private void Start()
        {
            this.normalColor = this.SpriteRenderer.color;
        }

        private void Update()
        {
            var module = PerFrameCache.FindModule(m =>
                m.type == ModuleData.Type.Reactor &&
                !m.IsPackedForStoring &&
                m.Selectable.selected &&
                m.Ownership.GetOwner() == this.requireReactorOwner);
            if (module != null)
            {
                this.SpriteRenderer.color = this.darkenedColor;
            }
            else
            {
                this.SpriteRenderer.color = this.normalColor;
            }
        }
    }
}
