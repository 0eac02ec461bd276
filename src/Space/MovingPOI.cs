/*
 * Unity component holding a next target transform and a speed, both public and editable in the
 * Inspector.
 */
using UnityEngine;

namespace SOLRETOR.Space
{
    public class MovingPOI : MonoBehaviour
    {
        public Transform nextTarget;

        /// <summary>
        /// Defaults to 1 unless set in the Inspector.
        /// </summary>
        public float speed = 1.0f;
    }
}
