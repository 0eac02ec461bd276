/*
 * Data-only component holding an arrow tag string and an integer orientation.
 */
using UnityEngine;

namespace SOLRETOR
{
	public class TutorialArrowTag : MonoBehaviour
	{
		public string arrowTag;
		public int orientation;
	}
}
