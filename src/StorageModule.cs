/*
 * Lays stored modules out on a grid under the storage transform and keeps their packed state in
 * step with whether they are stored. Update lays the modules out again only when the child count
 * changes. Modules found in storage get a grid position, identity rotation and packing, and
 * modules from the previous snapshot that are gone get unpacked. AddToStorage returns container
 * resources, packs the module, unassigns its crews and reparents it, and the next Update positions
 * it. Save and Load persist the children through SavegameManager.
 */
using System;
using UnityEngine;

namespace SOLRETOR
{
	public class StorageModule : MonoBehaviour, ILoadSave
	{
		public Transform storage;

		public int gridWidth = 3;
		public int gridHeight = 3;
		public float gridWorldSpacing = 0.64f;

		/// <summary>
		/// Snapshot from the last layout, compared against the new one to find modules that have
		/// left storage.
		/// </summary>
		ModuleData[] lastModulesInStorage = new ModuleData[0];
		int lastSlotsFilled;

		void Update()
		{
			int numFilled = storage.childCount;
			// Only the count is compared, so swapping one child for another within a single frame
			// keeps the count and skips the layout.
			if (lastSlotsFilled != numFilled)
			{
				// contents of storage changed, move modules to new positions

				Vector3 baseIndicatorPosition = -new Vector3((gridWidth - 1), (gridHeight - 1), 0f) * gridWorldSpacing / 2f;
				ModuleData[] storedModules = GetModulesInStorage();
				for (int i = 0; i < storedModules.Length; ++i)
				{
					ModuleData m = storedModules[i];
					// With a 3x3 grid and spacing 0.64 the base is (-0.64, -0.64); index 4 gives
					// row 1, column 1, which lands at the centre (0, 0).
					int row = i / gridWidth;
					int col = i - row * gridWidth;
					m.transform.localPosition = baseIndicatorPosition + new Vector3(col, row) * gridWorldSpacing;
					m.transform.localRotation = Quaternion.identity;

					if (!m.IsPackedForStoring)
					{
						m.PackForStoring();
					}
				}

				foreach (ModuleData m in lastModulesInStorage)
				{
					// no longer stored
					if (Array.IndexOf(storedModules, m) < 0 && m.IsPackedForStoring)
					{
						m.UnpackForStoring();
					}
				}

				lastModulesInStorage = storedModules;

				lastSlotsFilled = numFilled;
			}
		}

		public bool IsFull
		{
			get
			{
				int numFilled = storage.childCount;
				int capacity = gridWidth * gridHeight;
				// Counts direct children of storage, not ModuleData components, against width
				// times height.
				return numFilled >= capacity;
			}
		}

		public ModuleData[] GetModulesInStorage()
		{
			if (storage == null)
			{
				return new ModuleData[0];
			}

			return storage.GetComponentsInChildren<ModuleData>();
		}

		public void AddToStorage(GameObject go)
		{
			ContainerModule containerModule = go.GetComponent<ContainerModule>();
			if (containerModule != null)
			{
				// contained, restore the resources right away
				PlayerResource.RedistributeAllTo(containerModule, containerModule.Module.Ownership.GetOwner());
			}

			ModuleData moduleData = go.GetComponent<ModuleData>();
			if (moduleData != null)
			{
				if (!moduleData.IsPackedForStoring)
				{
					moduleData.PackForStoring();
				}

				foreach (CrewAssignmentSpot crewSpot in moduleData.operatorSpots)
				{
					crewSpot.UnassignCrew();
				}

				foreach (CrewAssignmentSpot crewSpot in moduleData.repairSpots)
				{
					crewSpot.UnassignCrew();
				}
			}

			// Passing false keeps the local transform instead of world position; Update then sets
			// position and rotation once the count changes.
			go.transform.SetParent(storage, false);
		}

		public bool Save (string filePrefix)
		{
			using (ES2Writer writer = ES2Writer.Create(filePrefix + ".StorageModule.txt"))
			{
				writer.Write(1, "TODO");
				SavegameManager.SaveChildren(filePrefix, gameObject, writer);
				writer.Save();
			}
            return true;
        }

		public void Load(string filePrefix, IPrefabFinder pf)
		{
			using (ES2Reader reader = ES2Reader.Create(filePrefix + ".StorageModule.txt"))
			{
				SavegameManager.LoadChildren(filePrefix, gameObject, reader, pf);
			}
		}

		public void Link(GoLinkerParams p)
		{
		}
	}
}
