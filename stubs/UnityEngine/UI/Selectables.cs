// Stand-in for the engine's UI controls (Selectable, Button, Toggle, ToggleGroup, Slider, Dropdown, ScrollRect): values and events, no drawing.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public struct SpriteState {
		public Sprite highlightedSprite, pressedSprite;
	}

	public class Selectable : UIBehaviour {
		public bool interactable = true;
		public SpriteState spriteState;
		public virtual bool IsInteractable() { return interactable; }
	}

	public class Button : Selectable, IPointerClickHandler {
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		// A left click on an active, interactable button fires onClick.
		public virtual void OnPointerClick(PointerEventData eventData) {
			if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) onClick.Invoke();
		}
	}

	public class Toggle : Selectable {
		public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		bool on;
		ToggleGroup toggleGroup;

		// Like the engine, a toggle is in its group's list only while enabled.
		public ToggleGroup group {
			get { return toggleGroup; }
			set {
				if (toggleGroup != null) toggleGroup.toggles.Remove(this);
				toggleGroup = value;
				if (isActiveAndEnabled) Register();
			}
		}
		void Register() {
			if (toggleGroup == null || toggleGroup.toggles.Contains(this)) return;
			toggleGroup.toggles.Add(this);
			if (on) toggleGroup.NotifyToggleOn(this);
		}
		void OnEnable() { Register(); }
		void OnDisable() { if (toggleGroup != null) toggleGroup.toggles.Remove(this); }

		// A change fires onValueChanged; turning on switches the group's others off, which may not turn the last one off.
		public bool isOn {
			get { return on; }
			set {
				if (on == value) return;
				if (!value && toggleGroup != null && !toggleGroup.allowSwitchOff && !toggleGroup.AnyOnBut(this)) return;
				on = value;
				if (value && toggleGroup != null) toggleGroup.NotifyToggleOn(this);
				onValueChanged.Invoke(on);
			}
		}
		internal void ForceOff() { on = false; onValueChanged.Invoke(false); }
	}

	public class ToggleGroup : UIBehaviour {
		public bool allowSwitchOff;
		[System.NonSerialized] internal readonly List<Toggle> toggles = new List<Toggle>();

		public void NotifyToggleOn(Toggle toggle) {
			foreach (var t in toggles.ToArray()) if (t != toggle && t.isOn) t.ForceOff();
		}
		internal bool AnyOnBut(Toggle toggle) { foreach (var t in toggles) if (t != toggle && t.isOn) return true; return false; }
	}

	public class Slider : Selectable {
		public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		float min, max = 1f, val;

		// The value stays clamped to min..max; a change fires onValueChanged.
		public float minValue { get { return min; } set { min = value; Set(val); } }
		public float maxValue { get { return max; } set { max = value; Set(val); } }
		public float value { get { return val; } set { Set(value); } }
		void Set(float input) {
			var v = Mathf.Clamp(input, min, max);
			if (v == val) return;
			val = v;
			onValueChanged.Invoke(v);
		}
	}

	public class Dropdown : Selectable {
		[System.Serializable]
		public class OptionData {
			public OptionData() { }
			public OptionData(string text) { this.text = text; }
			public string text;
		}
		public class DropdownEvent : UnityEvent<int> { }
		public DropdownEvent onValueChanged = new DropdownEvent();
		public List<OptionData> options = new List<OptionData>();
		public Text captionText;
		int val;

		// Like the engine: ignored when unchanged or when there are no options, else clamped to the options.
		public int value {
			get { return val; }
			set {
				if (value == val || options.Count == 0) return;
				val = Mathf.Clamp(value, 0, options.Count - 1);
				RefreshShownValue();
				onValueChanged.Invoke(val);
			}
		}
		public void RefreshShownValue() { if (captionText != null) captionText.text = options.Count > 0 ? options[Mathf.Clamp(val, 0, options.Count - 1)].text : ""; }
	}

	public class ScrollRect : UIBehaviour {
		public float verticalNormalizedPosition;
	}
}
