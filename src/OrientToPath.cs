/*
 * Turns the object about Z to face the way it moved since the last frame, plus angleOffset, so
 * moving along (0,1) gives 90 degrees. Standing still keeps the last rotation.
 */
using UnityEngine;

namespace SOLRETOR
{
    public class OrientToPath : MonoBehaviour
    {
        public float angleOffset;
        private Vector2 prevPos;

        void Start()
        {
            prevPos = transform.position;
        }

        void Update()
        {
            var delta = (Vector2)transform.position - prevPos;

            if (delta.sqrMagnitude > 0)
            {
                delta.Normalize();

                var angle = Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg;

                transform.rotation = Quaternion.Euler(0, 0, angle + angleOffset);
            }

            prevPos = transform.position;
        }
    }
}
