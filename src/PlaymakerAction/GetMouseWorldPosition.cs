/*
 * Converts the mouse's screen position into a world point on the XY plane through a chosen scene
 * camera, and snaps it onto a tagged object when the cursor is close enough. OnEnter gathers the
 * tagged objects once into snapToTargets and then runs UpdateStoreData. OnUpdate repeats only the
 * update step, and only when everyFrame is set, so the target list stays as it was at entry.
 */
using HutongGames.PlayMaker;
using System.Collections.Generic;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("Converts mouse screen position to world position on XY plane")]
    public class GetMouseWorldPosition : FsmStateAction
    {
        [ObjectType(typeof(SceneCamera))]
        public FsmEnum cam;

        [UIHint(UIHint.Variable)]
        [RequiredField]
        public FsmVector3 storeVector;

        [UIHint(UIHint.Variable)]
        public FsmGameObject storeSnapToPOI;

        public FsmString snapToTag = new FsmString {Value = "POI"};

        public FsmFloat snapCircleRadiusPixels;

        public bool everyFrame;

        List<GameObject> snapToTargets = new List<GameObject>();

        public override void Reset()
        {
            storeVector = null;
            snapToTag = new FsmString { Value = "POI" };
            snapCircleRadiusPixels = new FsmFloat();
            snapCircleRadiusPixels.Value = 30f;
            everyFrame = false;
        }

        public override void OnEnter()
        {
            CollectSnapToTargets();
            UpdateStoreData();
            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            if (everyFrame)
            {
                UpdateStoreData();
            }
        }

        /// <summary>
        /// Tag lookup happens only here, so objects tagged after the state is entered are never
        /// snap candidates. An empty tag turns snapping off.
        /// </summary>
        void CollectSnapToTargets()
        {
            snapToTargets.Clear();
            if (string.IsNullOrEmpty(snapToTag.Value))
            {
                return;
            }
            var found = GameObject.FindGameObjectsWithTag(snapToTag.Value);
            foreach (var go in found)
            {
                snapToTargets.Add(go);
            }
        }

        void UpdateStoreData()
        {
            var camera = PerFrameCache.FindSceneCamera((SceneCamera)cam.Value);
            // Without a matching camera, nothing is written and both outputs keep their old
            // values.
            if (camera != null)
            {
                // Scales the pixel radius by orthographicSize over pixelHeight. For example, 30
                // pixels with orthographicSize 5 and pixelHeight 1000 gives 30 × 5 / 1000 = 0.15
                // world units.
                var snapPointCircleRadius = snapCircleRadiusPixels.Value * camera.orthographicSize / camera.pixelHeight;
                GameObject overPOI = null;
                // Casting to Vector2 drops depth, so the distances below are measured in XY only.
                var worldPos = (Vector2)camera.ScreenToWorldPoint(Input.mousePosition);
                if (!string.IsNullOrEmpty(snapToTag.Value) && snapToTargets != null)
                {
                    foreach (var target in snapToTargets)
                    {
                        // Destroyed targets compare equal to null in Unity and are skipped.
                        if (target == null)
                        {
                            continue;
                        }

                        // The first target in list order inside the radius wins, which is not
                        // necessarily the nearest one.
                        if (Vector2.Distance(target.transform.position, worldPos) < snapPointCircleRadius)
                        {
                            worldPos = target.transform.position;
                            overPOI = target;
                            break;
                        }
                    }
                }

                // The Vector2 widens to a Vector3 with a z of 0. storeSnapToPOI is set to null
                // when no snap happened.
                storeVector.Value = worldPos;
                storeSnapToPOI.Value = overPOI;
            }
        }
    }
}
