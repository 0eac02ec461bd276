/*
 * Instantiates a random selection of prefabs and stores the new objects in an FSM array,
 * optionally reparenting them. The static DoIt builds the pool from the first source that is set,
 * in the order resource folder, GameObjectCollection, then the FSM array. It strips storage
 * modules out of the pool and picks count entries, with or without repeats. OnEnter supplies the
 * FSM values, applies the parent, and sends poolIsEmptyEvent when no pool is left.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using System;
using System.Collections.Generic;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    //This is a replacement of CreateObject PlayMaker action for FsmGameObjects
    //What it does is instantiatetes game objects from a prefab pool by random
    //Optionally a FsmArray may be filled with instantiated GameObjects
    [ActionCategory("SOLRETOR")]
    [Tooltip("Instantiates GameObjects from pool (modules, intview ships, etc)")]
    public class InstantiateFromPool : FsmStateAction
    {        
        [Tooltip("How many GOs will be instantiated. If allowDuplicates is not set then keep it below pool size")]
        public FsmInt count;

        [ArrayEditor(VariableType.GameObject)]
        [Tooltip("List of prefabs from which those to be instantiated is taken")]
        public FsmArray prefabPool;

        [ObjectType(typeof(GameObjectCollection))]
        [Tooltip("If this is set then prefabPool is ignored and this list is used instead")]
        public FsmObject prefabPoolPrefab;

        [Tooltip("If this is set then prefabPool and prefabPoolPrefab are ignored and GameObjects from this folder are used")]
        public FsmString resourceFolder;
        
        public FsmBool allowDuplicates;

        public FsmGameObject setParent;

        [ArrayEditor(VariableType.GameObject)]
        [UIHint(UIHint.Variable)]
        public FsmArray storeInstances;

        public FsmEvent poolIsEmptyEvent;

        public override void OnEnter()
        {
            Finish();

            // prefabPool entries are cast to GameObject, so the array must hold only GameObjects
            // or the cast throws.
            var instances = DoIt(
                resourceFolder.Value,
                prefabPoolPrefab != null ? prefabPoolPrefab.Value as GameObjectCollection : null, 
                (prefabPool != null && !prefabPool.IsNone) ? Array.ConvertAll(prefabPool.Values, p => (GameObject)p) : null,
                count.Value,
                allowDuplicates.Value);

            if (instances != null)
            {
                if (setParent.Value != null)
                {
                    foreach (var item in instances)
                    {
                        // SetParent with true keeps each instance's world position, rotation and
                        // scale while changing its parent.
                        item.transform.SetParent(setParent.Value.transform, true);
                    }
                }
                // storeInstances is only written on success; when the pool is empty it keeps its
                // previous contents.
                storeInstances.Values = instances.ToArray();
            }
            else
            {
                Fsm.Event(poolIsEmptyEvent);
            }
        }

        public static List<GameObject> DoIt(string resourceFolder, GameObjectCollection prefabPoolPrefab, GameObject[] prefabPool, int count, bool allowDuplicates)
        {
            GameObject[] pool;
            // An empty or null folder string counts as unset, so the collection or the array is
            // used instead.
            if (!string.IsNullOrEmpty(resourceFolder))
            {
                pool = Resources.LoadAll<GameObject>(resourceFolder);
            }
            else if (prefabPoolPrefab != null)
            {
                pool = prefabPoolPrefab.gameObjects;
            }
            else if (prefabPool != null)
            {
                pool = prefabPool;
            }
            else
            {
                pool = new GameObject[0];
            }

            {
                var tmp = new List<GameObject>(pool);
                // Prefabs tagged Module that carry a StorageModule are never picked, whichever
                // source the pool came from; if that leaves nothing, null is returned.
                tmp.RemoveAll(p => p.tag == "Module" && p.GetComponent<StorageModule>() != null);
                pool = tmp.ToArray();
            }

            if (pool.Length <= 0)
            {
                // Null rather than an empty list tells the caller the pool was empty; a count of
                // zero on a non-empty pool returns an empty list instead.
                return null;
            }

            var instances = new List<GameObject>();           

            if (allowDuplicates)
            {
                int doCount = count > 0 &&  pool.Length == 0 ? 0 : count;
                for (int i = 0; i < doCount; i++)
                {
                    // With duplicates allowed, the same prefab can be picked any number of times
                    // and count may exceed the pool size; a count of zero or less creates nothing.
                    int poolIndex = UnityEngine.Random.Range(0, pool.Length); // [min;max)
                    var instance = UnityEngine.Object.Instantiate(pool[poolIndex]);
                    instances.Add(instance);
                }
            }                       
            else
            {                
                // Without duplicates the count is clamped to the pool size: asking for 5 from a
                // pool of 3 yields 3 instances, each prefab once.
                int doCount = Mathf.Clamp(count, 0, pool.Length);
                var indices = new List<int>();
                for (int i = 0; i < doCount; i++)
                {
                    int poolIndex;
                    // An index already used is redrawn until a new one comes up; the clamp above
                    // guarantees an unused index exists.
                    do
                    {
                        poolIndex = UnityEngine.Random.Range(0, pool.Length); // [min;max)
                    } while (indices.Contains(poolIndex));
                    var instance = UnityEngine.Object.Instantiate(pool[poolIndex]);
                    instances.Add(instance);
                    indices.Add(poolIndex);
                }
            }

            return instances;
        }
    }
}
