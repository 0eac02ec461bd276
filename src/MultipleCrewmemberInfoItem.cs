/*
 * Holds the button, head and body images and health text for one crewmember entry.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLRETOR
{
    public class MultipleCrewmemberInfoItem : MonoBehaviour
    {
        public Button button;
        public Image head;
        public Image body;
        public Text health;
    }
}
