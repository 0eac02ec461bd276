/*
 * Removes scene instances of prefabs, matching them only by the prefab's tag, so every object
 * sharing that tag is removed too. The single variant marks each instance with ETagBeingDeleted
 * before destroying it; the multiple variant destroys without marking. Both use deferred Destroy
 * in play mode and DestroyImmediate in the editor.
 */
namespace SOLRETOR.PlaymakerAction
{
    using UnityEngine;
    using HutongGames.PlayMaker;
    using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

    [ActionCategory("SOLRETOR")]
    [Tooltip("Destroys prefab inscance(s) in a scene. Instances are found by prefab tag")]
    public class DestroyIfPresent : FsmStateAction
    {
        [RequiredField]
        public FsmGameObject prefab;

        public override void Reset()
        {
            prefab = null;
        }

        public override void OnEnter()
        {
            // The action finishes before the destruction; nothing here depends on that order.
            Finish();
            Do(prefab.Value);
        }

        /// <summary>
        /// Lets callers pass a component reference to a prefab, such as a RectTransform template,
        /// instead of its GameObject.
        /// </summary>
        public static void Do<T>(T prefabComponent) where T: Component
        {
            Do(prefabComponent.gameObject);
        }

        public static void Do(GameObject prefab)
        {
            GameObject[] instances = GameObject.FindGameObjectsWithTag(prefab.tag);
            foreach (GameObject individual in instances)
            {
                // Destroy is deferred in play mode, so the instance stays findable for the rest of
                // the frame but now carries this marker.
                individual.AddComponent<ETagBeingDeleted>();
                // DestroyImmediate is used outside play mode, where deferred Destroy cannot be
                // used.
                if (Application.isPlaying)
                {
                    Object.Destroy(individual);
                }
                else
                {
                    Object.DestroyImmediate(individual);
                }
            }
        }
    }

    [ActionCategory("SOLRETOR")]
    [Tooltip("Destroys prefab inscance(s) in a scene. Instances are found by prefab tag")]
    public class DestroyIfPresentMultiple : FsmStateAction
    {
        [RequiredField]
        public FsmGameObject[] prefabs;

        public override void Reset()
        {
            prefabs = null;
        }

        public override void OnEnter()
        {
            Finish();
            // Every element and its Value must be set, because the tag is read from each prefab
            // without a null check.
            foreach (FsmGameObject prefab in prefabs)
            {
                GameObject[] instances = GameObject.FindGameObjectsWithTag(prefab.Value.tag);
                foreach (GameObject individual in instances)
                {
                    if (Application.isPlaying)
                    {
                        Object.Destroy(individual);
                    }
                    else
                    {
                        Object.DestroyImmediate(individual);
                    }
                }
            }
        }
    }
}
