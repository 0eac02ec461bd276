/*
 * Marks an object as a beacon with an activation flag and radius.
 */
namespace SOLRETOR.Space {
	public class SOSBeacon : UnityEngine.MonoBehaviour {

		public bool activated = false;
		public float radius = 50f;
	}
}
