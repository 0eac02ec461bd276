/*
 * Marks a slot that lists which module types it accepts, with a camera reference and cached
 * lookups of the Ownership and ModuleSlotRoot found among its parents.
 */
using System;
using UnityEngine;
using SOLRETOR.UI;

namespace SOLRETOR {
	public class ModuleSlot : MonoBehaviourExtended
	{
		public ModuleData.Type[] acceptedModuleTypes;
		public Camera slotCamera;
		
		public Ownership Ownership { get { return this.GetCachedComponentInParent<Ownership>(true); }}
		public ModuleSlotRoot ModuleSlotRoot { get { return this.GetCachedComponentInParent<ModuleSlotRoot>(true); }}
	}
}
