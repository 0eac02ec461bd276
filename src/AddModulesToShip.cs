using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;


namespace SOLRETOR
{

	/// <summary>
	/// Add Modules to ship at runtime. This component adds modules after the user generated ship has been activated. 
	/// That way it respects ship's hierarchy modifying - creating for example new joints.
	/// </summary>
	[RequireComponent(typeof(Ship))]
	public class AddModulesToShip : MonoBehaviourExtended
	{
		/// <summary>
		/// If this array is empty then place all modules if possible. If it's filled with sector numbers then 
		/// use this component only for sectors with given numbers.
		/// </summary>
		[Tooltip("If empty then all sectors use this set")]
		public int[] useOnlyForSectorNumbers;

		public List<ModuleData> modulePrefabs;
		/// <summary>
		/// If on then modules already placed on the ship are kept, otherwise they are destroyed before placing new ones.
		/// </summary>
		public bool keepExisting;

		/// <summary>
		/// If true then pick a random free slot (slots designed for the module's type are still preferred), otherwise the first one.
		/// </summary>
		public bool randomizePlacement;

		/// <summary>
		/// If true then place remaining modules to first containet found on the ship.
		/// </summary>
		public bool putRemainingToCargo;

		#region InternalData

		private Ship Ship
		{
			get
			{
				return GetCachedComponent<Ship>();
			}
		}

		private class SlotAndModuleCreator
		{
			public Instantiate slot;
			public ModuleSlot slotPrefabMs;
			public Instantiate moduleCreator;
		}

		#endregion

		// Use this for initialization
		IEnumerator Start()
		{
			if(!enabled){ yield break; }
			// Wait some time so Unity can create the apartments and stuff.
			yield return 1;
			// Check if this object has a limitation to only one side
			bool shouldContinue = false;
			// With an empty sector list modules are placed in every sector. Otherwise a "Main
			// quest FSM" tagged object with an int "current sector number" must exist, and its
			// value must be listed here, or nothing is placed.
			if (useOnlyForSectorNumbers.Length == 0) {
				shouldContinue = true;
			} else {
				// Get current sector number
				GameObject mqFsmGo = GameObject.FindGameObjectWithTag ("Main quest FSM");
				if (mqFsmGo != null) {
					PlayMakerFSM mqFsm = mqFsmGo.GetComponent<PlayMakerFSM> ();
					if (mqFsm != null) {
						FsmInt sectorNumber = mqFsm.FsmVariables.FindFsmInt ("current sector number");
						if(sectorNumber != null && System.Array.IndexOf(useOnlyForSectorNumbers, sectorNumber.Value) >= 0){
							shouldContinue = true;
						}
					}
				}
			}
			if (!shouldContinue) {
				yield break;
			}

			// Find existing modules
			List<SlotAndModuleCreator> places = new List<SlotAndModuleCreator>();
			// Only direct children tagged "Module slot root" count. Each is expected to have
			// children "module" and "slot" that carry Instantiate components.
			foreach (Transform slotRoot in transform) {
				if(slotRoot.tag == "Module slot root"){
					Transform moduleTr = slotRoot.Find("module");
					Instantiate moduleCr = moduleTr != null ? moduleTr.GetComponent<Instantiate>() : null;
					Transform slotTr = slotRoot.Find("slot");
					Instantiate slotCr = slotTr != null ? slotTr.GetComponent<Instantiate>() : null;
					ModuleSlot slotPrefabMs = slotCr != null && slotCr.prefab != null ? slotCr.prefab.GetComponent<ModuleSlot>() : null;
					if(moduleCr == null || slotCr == null){
						Debug.LogWarning("Expecting children with names 'module' and 'slot' on GO tagged 'Module slot root'. Ship: " + name + ", slot: " + slotRoot.name);
					}
					if(!keepExisting && moduleCr != null){
						moduleCr.prefab = null;
						moduleCr.DoDestroy();
					}
					// Incomplete places are still recorded; PlaceModule skips any place missing a
					// slot prefab or module creator.
					places.Add(new SlotAndModuleCreator(){
						slot = slotCr,
						slotPrefabMs = slotPrefabMs,
						moduleCreator = moduleCr,
					});
				}
			}
			// Check prefabs
			foreach (ModuleData prefab in modulePrefabs) {
				// Modules are placed in list order, so earlier entries get first pick of ideal
				// slots. Null entries are skipped.
				if(prefab != null){ PlaceModule(prefab, places); }
			}
		}

		private void PlaceModule(ModuleData modulePrefab, List<SlotAndModuleCreator> places){
			// A place is free when its slot accepts this module type and its creator holds no
			// instance.
			List<SlotAndModuleCreator> freePlaces = places.FindAll(delegate(SlotAndModuleCreator sm) {
				return sm.slot != null && sm.slot.prefab != null && sm.moduleCreator != null
					&& System.Array.IndexOf(sm.slotPrefabMs.acceptedModuleTypes, modulePrefab.type) >= 0
						&& sm.moduleCreator.instance == null;
			});
			SlotAndModuleCreator place = null;
			if(freePlaces.Count > 0){
				// Find slots optimised for this type (number of slots is limited - each type has some constant amount of slots)
				List<SlotAndModuleCreator> desiredPlaces = freePlaces.FindAll(sm=>{
					// The first accepted type marks the slot's preferred type. A slot accepting
					// [A, B] is ideal for A and only a fallback for B.
					return sm.slotPrefabMs.acceptedModuleTypes[0] == modulePrefab.type;
				});
				if(desiredPlaces.Count > 0){ // Use ideal slot
					// Without randomization the first matching place in child order is used.
					place = desiredPlaces [randomizePlacement ? Random.Range (0, desiredPlaces.Count) : 0];
				} else { // Not enough ideal slots - use any available
					place = freePlaces [randomizePlacement ? Random.Range (0, freePlaces.Count) : 0];
				}
			}
			// Overflow goes to cargo only when putRemainingToCargo is on. An error is logged if
			// that is off or no container was found.
			if(place == null) {
				bool success = false;
				if (putRemainingToCargo) {
					success = AddModulesToShip.InstantiateAndPutToCargo(Ship, modulePrefab);
				}
				if (success == false) {
					Debug.LogError("Can't place module " + modulePrefab.name + " (" + modulePrefab.type + ") on " + name + " because there's no free slot that can accept it (module type check)");
				}
			}else{
				// Found free spot - instantiate module
				place.moduleCreator.prefab = modulePrefab.gameObject;
				place.moduleCreator.DoInstantiate();
			}
		}

		/// <summary>
		/// Looks for a storage container that is not packed, not full and owned by the ship's
		/// owner. Returns false when there is none and nothing is instantiated.
		/// </summary>
		public static bool InstantiateAndPutToCargo(Ship ship, ModuleData prefab)
		{
			ModuleData m = PerFrameCache.FindModule(delegate(ModuleData t) {
				return t.type == ModuleData.Type.StorageContainer
					&& !(t.IsPackedForStoring)
					&& ! (t.Storage.IsFull)
					&& t.Ownership.GetOwner() == ship.Ownership.GetOwner();
			});
			if (m == null) { return false; }
			// The instance is parented under the container before being registered in its storage.
			GameObject go = SOLRETOR.Instantiate.DoInstantiate(prefab.gameObject, m.transform);
			m.Storage.AddToStorage (go);
			return true;
		}

		// Update is called once per frame
		void Update()
		{
		}
	}

}
