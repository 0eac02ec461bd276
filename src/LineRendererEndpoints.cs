/*
 * Keeps the required LineRenderer stretched between two GameObjects, rewriting both endpoints
 * every frame. The renderer is switched on and off together with this component.
 */
using UnityEngine;

// Required by the game
namespace SOLRETOR
{
    // Attach to intergalactic worldYard GameObject
    [RequireComponent(typeof(LineRenderer))]
    public class LineRendererEndpoints : MonoBehaviourExtended
    {
        public GameObject start;
        public GameObject end;

        LineRenderer LineRenderer
        {
            get
            {
                return GetCachedComponent<LineRenderer>(true);
            }
        }

        void OnEnable()
        {
            LineRenderer.enabled = true;
        }

        void OnDisable()
        {
            LineRenderer.enabled = false;
        }

        void Update()
        {
            // If either endpoint is unassigned, the renderer keeps its last positions.
            if(start != null && end != null) {
                LineRenderer.SetPositions(new Vector3[] {start.transform.position, end.transform.position});
            }
        }
    }
}
