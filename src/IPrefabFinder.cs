/*
 * Looks up prefab GameObjects by name or tag, and sprites by name.
 */
using UnityEngine;

namespace SOLRETOR {
    public interface IPrefabFinder {
        GameObject FindByName (string prefabName);
        GameObject FindByTag (string prefabName);

        Sprite FindSpriteByName (string spriteName);
    }
}
