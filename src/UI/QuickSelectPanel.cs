/*
 * Shows one toggle per module slot the local player owns that has a slot camera, each with that
 * camera's live image and its module's stats. Update rebuilds the row whenever the slots or their
 * modules change. It then syncs each toggle with the PlayMaker global selection and refreshes the
 * weapon or loading state. Turning a toggle on, by click or number key, sends a select event to
 * the selection manager's state machine. Pressing the key of a slot that is already selected moves
 * the camera to that module instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace SOLRETOR.UI
{
	public class QuickSelectPanel
		: MonoBehaviour
	{
		public QuickSelectItem itemProto;
		public ToggleGroup itemContainer;

		private List<QuickSelectItem> items = new List<QuickSelectItem>();
		/// <summary>
		/// Found by tag in OnEnable and left null when no object has the tag; selection requests go
		/// to it as events.
		/// </summary>
		private PlayMakerFSM sm;

		void OnEnable()
		{
			{
				var selectionManager = GameObject.FindGameObjectWithTag("Selection manager");
				this.sm = selectionManager != null ? selectionManager.GetComponent<PlayMakerFSM>() : null;
			}

			this.RepopulateListIfNeeded();
			this.UpdateList();
		}

		void OnDisable()
		{
		}

		void RepopulateListIfNeeded()
		{
			bool repopulate = false;

			var slots = PerFrameCache.FindModuleSlots(s => s.slotCamera != null && s.Ownership.GetOwner() == Ownership.Owner.Me);
			// Sorts by grandparent name, which sets the row order and the key numbers; a pair
			// where either slot lacks a grandparent compares as equal.
			slots.Sort((a, b) => ((a.transform.parent != null && a.transform.parent.parent != null && b.transform.parent != null && b.transform.parent.parent != null) ? a.transform.parent.parent.name.CompareTo(b.transform.parent.parent.name) : 0));
			
			// check if list needs repopulation
			if(slots.Count != this.itemContainer.transform.childCount)
			{
				repopulate = true;
			}
			else
			{
				// With equal counts, children are compared in order against the sorted slots.
				// Items are named after their module's hash code or "empty", so any mismatch means
				// the modules changed.
				int index = 0;
				foreach(Transform item in this.itemContainer.transform)
				{
					var slot = slots[index++];
					var slotRoot = slot.ModuleSlotRoot;
					var moduleData = slotRoot != null ? slotRoot.Module : null;
					string name = moduleData != null ? moduleData.GetHashCode().ToString() : "empty";
					if(name != item.name)
					{
						repopulate = true;
						break;
					}
				}
			}

			if(repopulate)
			{
				foreach(var oldItem in this.items)
				{
					// Each item's RenderTexture is detached and destroyed first, so rebuilds don't
					// leave textures behind.
					var oldTexture = oldItem != null ? oldItem.slotCameraImage.texture as RenderTexture : null;
					if(oldTexture != null)
					{
						oldItem.slotCameraImage.texture = null;
						GameObject.Destroy(oldTexture);
					}
				}
				this.items.Clear();

				foreach(Transform item in this.itemContainer.transform)
				{
					// Destroy takes effect at frame end, so these children still count now; by the
					// next check only the new items remain.
					GameObject.Destroy(item.gameObject);
				}

				// Slot numbers are 1-based and match slotKeyBindings; only the first item shows
				// its icons.
				int slotNumber = 1;
				foreach(var slot in slots)
				{
					var newItem = GameObject.Instantiate(this.itemProto);
					newItem.toggle.group = this.itemContainer;
					if(newItem.icons != null)
					{
						newItem.icons.SetActive(slotNumber == 1);
					}
					newItem.gameObject.SetActive(true);
					newItem.transform.SetParent(this.itemContainer.transform);
					newItem.transform.localScale = Vector3.one;

					var slotRoot = slot.ModuleSlotRoot;
					var moduleData = slotRoot != null ? slot.ModuleSlotRoot.Module : null;
					newItem.gameObject.name = moduleData != null ? moduleData.GetHashCode().ToString() : "empty";

					var slotKeyBinding = Array.Find(this.slotKeyBindings, b => b.slotNumber == slotNumber);
					newItem.slotNumberText.text = slotKeyBinding != null ? slotKeyBinding.uiText : string.Empty;
					newItem.module = moduleData;

					// The texture is 64×64 with no depth buffer; the slot camera draws into it and
					// the item's image displays it.
					RenderTexture renderTexture = new RenderTexture(64, 64, 0);
					newItem.slotCameraImage.texture = renderTexture;
					slot.slotCamera.transform.rotation = Quaternion.identity;
					slot.slotCamera.targetTexture = renderTexture;
					slot.slotCamera.gameObject.SetActive(true);

					var capturedSlotNumber = slotNumber; // capture the slot number for usage in delegates
					// Only the switch to on acts, so the ToggleGroup turning the previous item off
					// sends nothing.
					newItem.toggle.onValueChanged.AddListener(newValue =>
					{
						if(newValue)
						{
							this.SelectModuleInSlot(capturedSlotNumber);
						}
					});
					this.items.Add(newItem);
					++slotNumber;
				}
			}
		}
		
		void UpdateList()
		{
			// An item is highlighted only when the global "g selection" array holds exactly one
			// object and that object is the item's module.
			var fsmGSelection = HutongGames.PlayMaker.FsmVariables.GlobalVariables.GetFsmArray("g selection");
			var selectedObjects = fsmGSelection.Values;
			var selectedGameObject = selectedObjects.Length == 1 ? selectedObjects[0] as GameObject : null;

			foreach(var item in items)
			{
				var moduleType = (item.module != null) ? item.module.type : ModuleData.Type.None;

				// Empty slots can't be clicked. Properties are written only when they differ, so
				// the per-frame call leaves unchanged UI alone.
				bool shouldBeInteractable = (item != null && item.module != null);
				if(item.toggle.interactable != shouldBeInteractable)
				{
					item.toggle.interactable = shouldBeInteractable;
				}

				bool shouldBeSelected = (selectedGameObject != null && item.module != null && item.module.gameObject == selectedGameObject);
				// Setting isOn fires the toggle listener, so an item turned on here also sends the
				// select event for its module.
				if(item.toggle.isOn != shouldBeSelected)
				{
					item.toggle.isOn = shouldBeSelected;
				}

				bool shouldShowWeaponStats = moduleType == ModuleData.Type.Weapon;
				if(item.weaponStatsGroup.activeSelf != shouldShowWeaponStats)
				{
					item.weaponStatsGroup.SetActive(shouldShowWeaponStats);
				}

				bool shouldShowOtherModuleGroup = moduleType != ModuleData.Type.Weapon && item.module != null;
				if(item.otherModuleStatsGroup.activeSelf != shouldShowOtherModuleGroup)
				{
					item.otherModuleStatsGroup.SetActive(shouldShowOtherModuleGroup);
				}

				if(moduleType != ModuleData.Type.Weapon)
				{
					setLoadingCircle(item);
				}
				else
				{
					setWeaponStatistics(item);
					setReloadTimeLeft(item);
				}
			}
		}

		private void setWeaponStatistics(QuickSelectItem item)
		{
			WeaponModule weapon = item.module.Weapon;

			// Zero ReadyPoints gives a full bar, and a full reload's worth gives an empty one.
			item.filledLoadinBarImage.fillAmount = 1.0f - item.module.ReadyPoints / item.module.ReadyPointsPerReload;

			if(item.dmgValue != null)
			{
				item.dmgValue.text = String.Format("{0}", weapon.attack);
			}
			if(item.accValue != null)
			{
				var shipOwner = item.module.GetCachedComponentInParent<Ship>(false);
				var fighter = item.module.GetCachedComponent<Fighter>(true);
				// A fighter's accuracy is added unscaled; otherwise the owning ship's ToHitPercent
				// becomes a fraction, and with neither the bonus is 0. For example, weapon 0.6
				// plus ship 20 gives 0.8, shown as "80%"; Clamp01 caps the total at 100%.
				float acc = (fighter != null) ? fighter.accuracy : (shipOwner != null ? shipOwner.ToHitPercent : 0) * 0.01f;
				item.accValue.text = String.Format("{0:0}%", Mathf.Clamp01(weapon.Accuracy + acc) * 100);
			}
			if(item.critValue != null)
			{
				item.critValue.text = String.Format("{0:0}%", weapon.CritChance * 100);
			}
		}

		private void setReloadTimeLeft(QuickSelectItem item)
		{
			if(item.module.IsWorking == false)
			{
				if(!item.offlineIndicator.activeSelf)
				{
					item.offlineIndicator.SetActive(true);
				}

				if(item.timeValue != null)
				{
					if(item.timeValue.gameObject.activeSelf)
					{
						item.timeValue.gameObject.SetActive(false);
					}

					item.timeValue.text = string.Empty;
				}
			}
			else
			{
				if(item.offlineIndicator.activeSelf)
				{
					item.offlineIndicator.SetActive(false);
				}

				if(item.timeValue != null)
				{
					if(!item.timeValue.gameObject.activeSelf)
					{
						item.timeValue.gameObject.SetActive(true);
					}

					float opSkillSum = item.module.CurrentOpsSkillSum;
					float readyPoints = item.module.ReadyPoints;
					// Shows ReadyPoints over CurrentOpsSkillSum at one decimal, so 12 over 4 gives
					// "3.0". The text is blank with no skill sum or no points left, which also
					// keeps the divisor non-zero.
					item.timeValue.text = (opSkillSum == 0 || readyPoints <= 0) ? string.Empty : (readyPoints / opSkillSum).ToString("0.0");
				}
			}
		}

		private void setLoadingCircle(QuickSelectItem item)
		{
			if(item.timeValue != null)
			{
				item.timeValue.text = String.Empty;
			}

			item.filledLoadinBarImage.fillAmount = 0.0f;
		}
		
		void Update()
		{
			this.RepopulateListIfNeeded();
			this.UpdateList();

			// Keys act only while the Intview scene camera exists; the break handles just the
			// first pressed binding per frame.
			var cam = PerFrameCache.FindSceneCamera(SceneCamera.Intview);
			if(cam != null)
			{
				foreach(var b in slotKeyBindings)
				{
					if(Input.GetKeyDown(b.key))
					{
						// The "0" key is slot 10, which is index 9; out-of-range or empty slots do
						// nothing.
						int slotIndex = b.slotNumber - 1;
						var module = (slotIndex >= 0 && slotIndex < items.Count) ? items[slotIndex].module : null;
						if(module != null)
						{
							// The first press selects through the toggle listener; a press while
							// the toggle is already on moves the camera to the module.
							if(items[slotIndex].toggle.isOn)
							{
								this.FocusOnModule(items[slotIndex].module);
							}
							else
							{
								items[slotIndex].toggle.isOn = true;
							}
						}
						break;
					}
				}
			}
		}

		private void FocusOnModule(ModuleData module)
		{
			if(module == null)
			{
				return;
			}

			var cam = PerFrameCache.FindSceneCamera(SceneCamera.Intview);
			if(cam == null)
			{
				return;
			}

			var camCtrl = cam.transform.FindUpwards<CameraController>();
			if(camCtrl == null)
			{
				return;
			}

			camCtrl.SetTargetPosition(module.transform.position, false);
		}

		private void SelectModuleInSlot(int slotNumber)
		{
			if(slotNumber > this.items.Count)
			{
				return;
			}

			var slot = this.items[slotNumber - 1];
			if(slot.module == null)
			{
				this.sm.SendEvent("g deselect all");
				return;
			}

			// The argument is set before the event so that it holds this module when "g select
			// one" is handled.
			this.sm.FsmVariables.GetFsmGameObject("select one arg").Value = slot.module.gameObject;
			this.sm.SendEvent("g select one");
		}

		private class SlotKeyBinding
		{
			public int slotNumber;
			public KeyCode key;
			public string uiText;

			public SlotKeyBinding(int s, KeyCode k, string t)
			{
				this.slotNumber = s;
				this.key = k;
				this.uiText = t;
			}
		}
		private SlotKeyBinding[] slotKeyBindings = new[]
			{
				new SlotKeyBinding(1, KeyCode.Alpha1, "1"),
				new SlotKeyBinding(2, KeyCode.Alpha2, "2"),
				new SlotKeyBinding(3, KeyCode.Alpha3, "3"),
				new SlotKeyBinding(4, KeyCode.Alpha4, "4"),
				new SlotKeyBinding(5, KeyCode.Alpha5, "5"),
				new SlotKeyBinding(6, KeyCode.Alpha6, "6"),
				new SlotKeyBinding(7, KeyCode.Alpha7, "7"),
				new SlotKeyBinding(8, KeyCode.Alpha8, "8"),
				new SlotKeyBinding(9, KeyCode.Alpha9, "9"),
				new SlotKeyBinding(10, KeyCode.Alpha0, "0"),
			};
	}
}
