/*
 * Scene cameras with fixed values; Any and AnyMainCamera sit apart at 100 and 101.
 */
namespace SOLRETOR {
    using UnityEngine;

    public enum SceneCamera {
        None = 0,
        Sector = 1,
        Starmap = 2,
        Intview = 3,
        Any = 100,
        AnyMainCamera = 101,
    }
}
