/*
 * Resizes the radar GameObject so its visuals and collider match the owner's current starmap or
 * sector radar range, or defaultRadius when no PlayerData is found. OnEnter derives a scale factor
 * from the radar material's texture scale. Update rewrites the material, scale and collider only
 * when the range differs from the last applied one. It runs once, or every frame when everyFrame
 * is set.
 */
namespace SOLRETOR.PlaymakerAction
{
    using HutongGames.PlayMaker;
    using UnityEngine;
    using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

    [ActionCategory("SOLRETOR")]
    [Tooltip("Updates GO scale that contains radar visuals and collider. Uses PlayerData, player ship position and WorldRules")]
    public class UpdateRadar : FsmStateAction
    {
        [Tooltip("Is it Player's radar or Enemy's radar (which PlayerData to use)")]
        [ObjectType(typeof(Ownership.Owner))]
        [RequiredField]
        public FsmEnum owner;
        [Tooltip("Player ship location")]
        [RequiredField]
        public FsmOwnerDefault gameObject;
        /// <summary>
        /// Used as the range whenever PerFrameCache finds no PlayerData for the owner.
        /// </summary>
        [Tooltip("Radar view radius if there's no PlayerData (for testing)")]
        public FsmFloat defaultRadius;
        [Tooltip("Radar GO that contains radar visuals and collider. Its scale is updated")]
        [RequiredField][ObjectType(typeof(StarmapShipRadar))]
        public FsmObject radar;

        /// <summary>
        /// Selects CurrentStarmapRadarRange or CurrentSectorRadarRange from PlayerData.
        /// </summary>
        public RadarType radarType;
        public bool everyFrame;

        /// <summary>
        /// Set to -1 on entry, so the first Update applies any non-negative range.
        /// </summary>
        private float lastModifiedRadius;
        private float radarVisualizerScaleFactor;

        public enum RadarType
        {
            Starmap,
            Sector,
        };

        public override void OnEnter()
        {
            var radarRenderer = (radar.Value as StarmapShipRadar).GetCachedComponent<Renderer>(true);
            // Twice the material's x texture scale. Update writes 0.5 times this factor back, so
            // the texture scale keeps its x value and re-entering the state derives the same
            // factor.
            radarVisualizerScaleFactor = radarRenderer.sharedMaterial.mainTextureScale.x * 2;
            lastModifiedRadius = -1;

            if (!everyFrame)
            {
                // One-shot mode marks the action finished and then applies the range once.
                Finish();
                Update();
            }
        }

        public override void OnUpdate()
        {
            Update();
        }

        void Update()
        {
            var playerData = PerFrameCache.FindPlayerData((Ownership.Owner)owner.Value);
            float value = (playerData == null) ? defaultRadius.Value : ((radarType == RadarType.Starmap) ? playerData.CurrentStarmapRadarRange : playerData.CurrentSectorRadarRange);

            // Exact float comparison; any change in range triggers a full rewrite.
            if (lastModifiedRadius != value)
            {
                var radar = this.radar.Value as StarmapShipRadar;
                // The material is shared, so every renderer that uses it sees these texture
                // changes.
                radar.GetCachedComponent<Renderer>(true).sharedMaterial.mainTextureScale = 0.5f * radarVisualizerScaleFactor * Vector2.one;
                // A range of 0.01 or less counts as no radar: the texture offset is zeroed, the
                // object is scaled to ten times the factor and the collider is disabled.
                if (value > 0.01f)
                {
                    radar.GetCachedComponent<Renderer>(true).sharedMaterial.mainTextureOffset = (0.5f - 0.25f * radarVisualizerScaleFactor) * Vector2.one;
                    // Example: with a factor of 2 and a range of 5, the local scale becomes 10 on
                    // every axis.
                    radar.transform.localScale = value * radarVisualizerScaleFactor * Vector3.one;
                    radar.GetCachedComponent<Collider2D>(true).enabled = true;
                }
                else
                {
                    radar.GetCachedComponent<Renderer>(true).sharedMaterial.mainTextureOffset = Vector2.zero;
                    radar.transform.localScale = radarVisualizerScaleFactor * Vector3.one * 10;
                    radar.GetCachedComponent<Collider2D>(true).enabled = false;
                }
                lastModifiedRadius = value;
            }   
        }
    };
}
