using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

// ReSharper disable CheckNamespace

/// <summary> Base class that has utitility functions for MonoBehaviour. </summary>
public class MonoBehaviourExtended : MonoBehaviour
{
    // ReSharper restore CheckNamespace
    #region Public methods

    /// <summary>
    /// Gets a cached component attached to the same GameObject as this component.
    /// </summary>
    /// <typeparam name="T">Class of component to look for.</typeparam>
    /// <param name="isStatic">If component being sought is static.</param>
    /// <returns>Returns null if not found.</returns>
    public T GetCachedComponent<T>(bool isStatic = false) where T : class
    {
        // The dictionaries are created lazily, so a component that never looks anything up
        // allocates nothing.
        if (cachedComponents == null)
        {
            cachedComponents = new Dictionary<Type, Component>();
        }
            
        Component component;
        if (!cachedComponents.TryGetValue(typeof(T), out component))
        {
            // A missing entry and a cached null are both treated as null here; ContainsKey below
            // tells them apart.
            component = null;
        }

        // Non-static lookups search again whenever the cached value is null or destroyed; static
        // ones search only the first time, so a null result stays cached until ResetCache.
        bool shouldRecache = !isStatic && component == null;
        bool isFirstStaticSearch = isStatic && !cachedComponents.ContainsKey(typeof(T));
        if (shouldRecache || isFirstStaticSearch)
        {
            component = GetComponent(typeof(T));
            cachedComponents[typeof(T)] = component;
        }

        return component as T;
    }

    /// <summary>
    /// Gets a cached component attached to the a child of this GameObject.
    /// </summary>
    /// <typeparam name="T">Class of component to look for.</typeparam>
    /// <param name="pathHint">Path of the Transform to look within. Doesn't have to be precise. Null values search everywhere. Empty string doesn't match with anything.</param>
    /// <param name="isStatic">If component being sought is static.</param>
    /// <returns>Returns null if not found.</returns>
    public T GetCachedComponentInChildren<T>(string pathHint = null, bool isStatic = false) where T : class
    {
        if (cachedComponentInChildren == null)
        {
            cachedComponentInChildren = new Dictionary<Type, Component>();
        }
            
        Component component;
        if (!cachedComponentInChildren.TryGetValue(typeof(T), out component))
        {
            component = null;
        }

        // Also searches again when the cached component has been moved out of this hierarchy.
        bool shouldRecache = !isStatic && (component == null || !component.transform.IsChildOf(transform));
        bool isFirstStaticSearch = isStatic && !cachedComponentInChildren.ContainsKey(typeof(T));
        if (shouldRecache || isFirstStaticSearch)
        {
            // A pathHint that matches nothing skips the search, and the old cached value is stored
            // again.
            Transform pathMatch = pathHint == null? transform : transform.Find(pathHint);

            if (pathMatch != null)
            {
                // The search still runs from this object, not from pathMatch; the hint only
                // decides whether to search at all.
                component = GetComponentInChildren(typeof(T));
            }

            cachedComponentInChildren[typeof(T)] = component;
        }

        return component as T;
    }

    /// <summary>
    /// Gets a cached component attached to a parent of this GameObject.
    /// </summary>
    /// <typeparam name="T">Class of component to look for.</typeparam>
    /// <param name="isStatic">If component being sought is static.</param>
    /// <returns>Returns null if not found.</returns>
    public T GetCachedComponentInParent<T>(bool isStatic = false) where T : class
    {
        if (cachedComponentInParent == null)
        {
            cachedComponentInParent = new Dictionary<Type, Component>();
        }
            
        Component component;
        if (!cachedComponentInParent.TryGetValue(typeof(T), out component))
        {
            component = null;
        }

        // Also searches again when this object is no longer under the cached component's
        // transform.
        bool shouldRecache = !isStatic && (component == null || !transform.IsChildOf(component.transform));
        bool isFirstStaticSearch = isStatic && !cachedComponentInParent.ContainsKey(typeof(T));
        if (shouldRecache || isFirstStaticSearch)
        {
            // The search starts at the parent, so a component on this object itself is never
            // returned.
            Transform tparent = transform.parent;
            component = tparent == null? null : tparent.GetComponentInParent(typeof(T));
            cachedComponentInParent[typeof(T)] = component;
        }

        return component as T;
    }

    /// <summary>
    /// Clears all three caches, forcing static lookups to search again.
    /// </summary>
    public void ResetCache()
    {
        if (cachedComponents != null)
        {
            cachedComponents.Clear();
        }
            
        if (cachedComponentInChildren != null)
        {
            cachedComponentInChildren.Clear();
        }
            
        if (cachedComponentInParent != null)
        {
            cachedComponentInParent.Clear();
        }
    }

    #endregion

    #region Private fields

    Dictionary<Type, Component> cachedComponents;
    Dictionary<Type, Component> cachedComponentInChildren;
    Dictionary<Type, Component> cachedComponentInParent;

    #endregion
}
