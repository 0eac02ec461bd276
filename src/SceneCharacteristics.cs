/*
 * Stores a scene's width and height as plain public float fields.
 */
using UnityEngine;
namespace SOLRETOR {
public class SceneCharacteristics : MonoBehaviour {
	
	public float width;
	public float height;
	
}
}
