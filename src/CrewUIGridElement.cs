/*
 * Holds the avatar images and item object of one crew grid entry. One frame after Start it resets
 * its local scale to one and its world z position to zero.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


namespace SOLRETOR
{
    public class CrewUIGridElement : MonoBehaviour
    {
        public Image avatarHead;
        public Image avatarBody;
        public GameObject itemGo;

        /// <summary>
        /// Runs as a coroutine, so the yield delays the transform changes by one frame.
        /// </summary>
        private IEnumerator Start()
        {
            // Wait a frame to access ui
            yield return 1;

            // Fix scale
            transform.localScale = Vector3.one;

            // Fix position
            var p = transform.position;
            p.z = 0f;
            transform.position = p;
        }
    }
}
