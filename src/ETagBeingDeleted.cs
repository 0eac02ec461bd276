/*
 * An empty component with no members; only its presence has any effect.
 */
using UnityEngine;

namespace SOLRETOR
{
    public class ETagBeingDeleted : MonoBehaviour
    {
    }
}
