/*
 * Only holds references to the arrow's text container and text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLRETOR.UI
{
	public class TutorialArrowUI : MonoBehaviour
	{
		public GameObject textContainer;
		public Text text;
	}
}
