/*
 * Each frame draws a circle outline of the given radius around this object's x/y position as a
 * chain of straight segments.
 */
using System;
using UnityEngine;

namespace SOLRETOR
{
    public class DrawCircle : MonoBehaviour
    {
        private const int MIN_STEPS = 8;
        private const int MAX_STEPS = 128;

        public Color color = Color.white;
        public float radius = 1f;

        [Range(MIN_STEPS, MAX_STEPS)]
        public int stepCount = 32;

        private void Update()
        {
            // The Range attribute only limits the inspector, so values set from code are clamped
            // here too.
            stepCount = Mathf.Clamp(stepCount, MIN_STEPS, MAX_STEPS);
            float stepAngle = 360f / stepCount;
            Vector2 center = transform.position;
            Vector2 firstPoint = new Vector2(Mathf.Sin(0), Mathf.Cos(0)) * radius + center;
            Vector2 thisPoint = firstPoint;

            // The small tolerance lets float rounding still reach 360°, closing the loop; 32 steps
            // give 11.25° segments, clockwise from the top.
            for (float i = stepAngle; i < 360.0001f; i = i + stepAngle)
            {
                Vector2 prevPoint = thisPoint;
                thisPoint = new Vector2(Mathf.Sin(i * Mathf.PI / 180f), Mathf.Cos(i * Mathf.PI / 180f)) * radius + center;
                LineDrawer.DrawThisFrame(prevPoint, thisPoint, color);
            }
        }
    }
}
