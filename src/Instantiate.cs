/*
 * Creates a prefab instance as a child of this object at Start. It can also be created or removed
 * from the inspector context menu. The instance reference is not serialized. For that reason, in
 * edit mode with no stored reference, DoDestroy searches the children by name for the copy to
 * remove.
 */
using UnityEngine;

namespace SOLRETOR
{
    /// <summary>
    /// Script that can instantiate and destroy GameObjects.
    /// </summary>
    public class Instantiate : MonoBehaviour
    {
        public GameObject prefab;

        [System.NonSerialized]
        public GameObject instance;

        public bool isSaveable;

        void Start()
        {
            DoInstantiate();
        }

        [ContextMenu("Do instantiate")]
        public void DoInstantiate()
        {
            // Only one instance is kept. A second call does nothing while the first instance still
            // exists.
            if (prefab != null && instance == null)
            {
                instance = DoInstantiate(prefab, transform);
            }
        }

        [ContextMenu("Do destory")]
        public void DoDestroy()
        {
            // In play mode Object.Destroy is used, which removes the object at the end of the
            // frame. In edit mode DestroyImmediate must be used instead.
            if(Application.isPlaying)
            {
                if (instance != null)
                {
                    Object.Destroy(instance);
                }
                instance = null;
            }
            else
            {
                if (instance != null)
                {
                    Object.DestroyImmediate(instance);
                }
                else
                {
                    instance = null;
                    // Takes the first child whose name contains the prefab's name. Unity names
                    // clones after their prefab, for example "Name(Clone)".
                    foreach(Transform t in transform)
                    {
                        if(prefab != null && t.name != null && t.name.Length >= 4 && t.name.Contains(prefab.name))
                        {
                            instance = t.gameObject;
                            break;
                        }
                    }
                    if (instance != null)
                    {
                        Object.DestroyImmediate(instance);
                    }
                }
                
                instance = null;
            }
            
            
        }

        /// <summary>
        /// Parents the new object under location and resets its local position, rotation and scale.
        /// The copy then sits exactly at the parent's origin, whatever the prefab's own transform
        /// was.
        /// </summary>
        public static GameObject DoInstantiate(GameObject prefab, Transform location)
        {
            GameObject instance = Instantiate(prefab);
            instance.transform.parent = location;
            instance.transform.localPosition = Vector3.zero;
            instance.transform.localRotation = Quaternion.identity;
            instance.transform.localScale = Vector3.one;
            return instance;
        }
    }
}
