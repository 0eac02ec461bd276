/*
 * Spins the object about its z axis each frame by speed degrees per second, using unscaled time
 * when realTime is set.
 */
using UnityEngine;

namespace SOLRETOR
{
	public class AnimateRotation : MonoBehaviourExtended
	{
		public bool realTime;
		public float speed = 1f;

		private void OnEnable ()
		{
			UpdateRotation ();
		}
		
		private void Update ()
		{
			UpdateRotation ();
		}

		private void UpdateRotation ()
		{
			Transform tr = GetCachedComponent<Transform> ();
			Vector3 rot = tr.rotation.eulerAngles;
			rot.z += speed * (realTime ? Time.unscaledDeltaTime : Time.deltaTime);
			tr.rotation = Quaternion.Euler (rot);
		}
	}
}
