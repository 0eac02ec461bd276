/*
 * Inspector-filled holder for an array of GameObject references, with no behaviour.
 */
using UnityEngine;

namespace SOLRETOR
{
    public class GameObjectCollection : MonoBehaviour
    {
        public GameObject[] gameObjects;
    }
}
