/*
 * Plain data holder that pairs a sprite with a text string.
 */
using UnityEngine;

namespace SOLRETOR
{
	public class UnlockablePicture : MonoBehaviour
	{
	public Sprite picture;
	public string text;
	}
}
