/*
 * Maps string ids to sprites for a scene-wide icon set, which other code reaches through a lazily
 * found singleton.
 */
using System;
using UnityEngine;

namespace SOLRETOR {
namespace Space {
public class IconSet : MonoBehaviour {
	[Serializable]
	public class Icon {
		public string id;
		public Sprite icon;
	}
	public Icon[] icons = new Icon[0];
	public Sprite unknownIcon;
	public int drawDistance = 20;

	/// <summary>
	/// Does a linear search and returns the first entry whose id matches; an unmatched id, or an
	/// empty array, returns unknownIcon.
	/// </summary>
	public Sprite Get(string id) {
		for (int i = 0; i < icons.Length; i++) {
			if (icons[i].id == id) {
				return icons[i].icon;
			}
		}
		return unknownIcon;
	}

	static IconSet instance;
	public static IconSet Instance {
		get {
			// Looks for an object tagged "Icon set" until one is found; while none exists, every
			// access logs an error and returns null.
			if (instance == null) {
				var go = GameObject.FindGameObjectWithTag("Icon set");
				if (go != null) {
					instance = go.GetComponent<IconSet>();
				}
				if (instance == null) {
					Debug.LogError("IconSet prefab is missing from this scene");
				}
			}
			return instance;
		}
	}
}
}
}
