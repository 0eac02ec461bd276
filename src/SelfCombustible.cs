/*
 * Randomly starts a fire at this object's position through the parent Fire, and logs a malfunction
 * line when it does.
 */
using UnityEngine;
using SOLRETOR.UI;

namespace SOLRETOR
{
	public class SelfCombustible : MonoBehaviourExtended
	{
		public float chance;

		private Fire cachedFire;

		void Update()
		{
			if (cachedFire == null && Random.value < 0.2f) {
				cachedFire = this.GetCachedComponentInParent<Fire>();
			}

			// Per-frame odds of chance*deltaTime make chance roughly fires per second; frames of
			// 0.2 s or longer never ignite.
			if( cachedFire != null && Time.deltaTime < 0.2f && Random.value < chance * Time.deltaTime ) {
				cachedFire.SetFireAt(transform.position);
				StarmapLogPanelUI.AddLine(StarmapLogPanelUI.MsgType.Bad, "Module malfunctioned, fire in ship");
			}
		} // Update

	} // class SelfCombustible

} // namespace SOLRETOR
