// Finds prefabs by name or tag, and sprites by name, in the prefab and sprite pools it holds (used to rebuild a saved game).
using UnityEngine;

namespace SOLRETOR {
	public class PrefabFinderFromPool : MonoBehaviour, IPrefabFinder {
		public GameObjectCollection[] prefabPools;
		public SpriteCollection[] spritePools;

		/// <summary>The first prefab of that name, searching the pools in order; null if none.</summary>
		public GameObject FindByName(string prefabName) {
			foreach (GameObjectCollection pool in prefabPools)
				foreach (GameObject prefab in pool.gameObjects)
					if (prefab != null && prefab.name == prefabName) return prefab;
			return null;
		}

		public GameObject FindByTag(string prefabTag) {
			foreach (GameObjectCollection pool in prefabPools)
				foreach (GameObject prefab in pool.gameObjects)
					if (prefab != null && prefab.tag == prefabTag) return prefab;
			return null;
		}

		public Sprite FindSpriteByName(string spriteName) {
			foreach (SpriteCollection pool in spritePools)
				foreach (Sprite sprite in pool.sprites)
					if (sprite != null && sprite.name == spriteName) return sprite;
			return null;
		}
	}
}
