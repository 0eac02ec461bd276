/*
 * Holds a list of sprites set in the Unity inspector.
 */
using UnityEngine;

namespace SOLRETOR
{
	public class SpriteCollection : MonoBehaviour
	{
		public Sprite[] sprites;
	}
}
