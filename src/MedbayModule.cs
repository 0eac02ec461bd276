using UnityEngine;

// Required by the game
namespace SOLRETOR
{
    // Attached to a module GameObject
    [RequireComponent(typeof(ModuleData))]
    public class MedbayModule : MonoBehaviour
    {
        /// <summary>
        /// Healing rate: 1.1 seconds and 2 organics for each HP.
        /// </summary>
        public float secondsPerHp = 1.1f;
        public int organicsPerHp = 2;
    }
}
