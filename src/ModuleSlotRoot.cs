/*
 * Gives cached access to the ModuleSlot and ModuleData found among this object's children.
 */
using UnityEngine;

namespace SOLRETOR {
	public class ModuleSlotRoot : MonoBehaviourExtended
	{
		public ModuleSlot Slot { get { return this.GetCachedComponentInChildren<ModuleSlot>(null, false); }}
		public ModuleData Module { get { return this.GetCachedComponentInChildren<ModuleData>(null, false); }}

	}
}
