/*
 * Event-system hover enter and exit pair kept apart from IHoverMessageHandlers.
 */
using UnityEngine.EventSystems;

namespace SOLRETOR {
	public interface IHoverUncheckedMessageHandlers : IEventSystemHandler {
		void OnHoverUncheckedEnter();

		void OnHoverUncheckedExit();
	}
}
