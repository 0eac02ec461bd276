/*
 * Destroys its own game object delay seconds after Start. With realtime off it uses Destroy's
 * delay, which runs on scaled time, so a lower time scale postpones it. With realtime on, a
 * coroutine waits in unscaled time instead.
 */
using System.Collections;
using UnityEngine;


namespace SOLRETOR
{
    public class DestroyDelayed : MonoBehaviour
    {
        public bool realtime;
        public float delay = 1.0f;

        private void Start()
        {
            if (!this.realtime)
            {
                Destroy(this.gameObject, this.delay);
            }
            else
            {
                this.StartCoroutine(this.DestroyWithRealtimeDelay());
            }
        }

        private IEnumerator DestroyWithRealtimeDelay()
        {
            yield return new WaitForSecondsRealtime(this.delay);
            Destroy(this.gameObject);
        }
    }
}
