/*
 * Gives an object's collider a cursor to show while the mouse is over it, and a priority that
 * settles overlaps.
 */
using UnityEngine;


namespace SOLRETOR
{
    public class CursorGraphics : MonoBehaviour
    {
        public CursorType cursor;
        public int priority;
    }
}
