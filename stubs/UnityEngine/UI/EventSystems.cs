// Stand-in for the engine's UnityEngine.EventSystems: event data, handler interfaces, ExecuteEvents and the EventSystem's selection.
using System.Collections.Generic;

namespace UnityEngine.EventSystems {
	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
	public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

	public class BaseEventData {
		public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }
		public readonly EventSystem eventSystem;
	}

	public class PointerEventData : BaseEventData {
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public Vector2 position;
		public InputButton button;
	}

	public struct RaycastResult {
		public GameObject gameObject;
		public Vector2 screenPosition;
	}

	public static class ExecuteEvents {
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		// Calls functor on every active and enabled component of target that implements T; true when there was one.
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler {
			if (target == null || !target.activeInHierarchy) return false;
			var handlers = new List<T>();
			foreach (var c in target.GetComponents<Component>()) {
				var b = c as Behaviour;
				if (c is T && (b == null || b.isActiveAndEnabled)) handlers.Add((T)(object)c);
			}
			// A handler that throws here stops the loop, and the exception reaches the caller;
			// Unity logs it and goes on to the next handler.
			foreach (var h in handlers) functor(h, eventData);
			return handlers.Count > 0;
		}
	}

	public class UIBehaviour : MonoBehaviour {
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class EventSystem : UIBehaviour {
		internal static readonly List<EventSystem> systems = new List<EventSystem>();
		// The most recently enabled EventSystem that is still enabled.
		public static EventSystem current { get { return systems.Count > 0 ? systems[systems.Count - 1] : null; } }
		public GameObject currentSelectedGameObject { get; private set; }
		bool alreadySelecting;

		void OnEnable() { systems.Remove(this); systems.Add(this); }
		void OnDisable() { systems.Remove(this); }

		// Sends OnDeselect to the old selection and OnSelect to the new one.
		public void SetSelectedGameObject(GameObject selected) {
			var pointer = new BaseEventData(this);
			// A nested call during a selection returns silently here; Unity logs an error before
			// returning.
			if (alreadySelecting || selected == currentSelectedGameObject) return;
			alreadySelecting = true;
			ExecuteEvents.Execute<IDeselectHandler>(currentSelectedGameObject, pointer, (h, d) => h.OnDeselect(d));
			currentSelectedGameObject = selected;
			ExecuteEvents.Execute<ISelectHandler>(selected, pointer, (h, d) => h.OnSelect(d));
			alreadySelecting = false;
		}
	}
}
