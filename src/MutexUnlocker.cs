/*
 * Each frame writes the count of the PlayMaker FSM mutex table and one line per key and value into
 * a Text, printing "null" for a missing key or value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLRETOR
{
    public class MutexUnlocker : MonoBehaviour
    {
        public Text text;
        
        private void Update()
        {
            var mutexes = PlaymakerAction.FsmMutexes._mutexes;

            var builder = new System.Text.StringBuilder();

            builder.AppendFormat("Locks ({0})\n", mutexes.Count);
            foreach (var keyvaluepair in mutexes)
            {
                var key = keyvaluepair.Key;
                var value = keyvaluepair.Value;
                builder.AppendFormat("{0}: {1}\n", key != null ? key : "null", value != null ? value : "null");
            }

            text.text = builder.ToString();
        }
    }
}
