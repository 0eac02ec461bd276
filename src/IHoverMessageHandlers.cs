/*
 * Event-system handler pair for hover enter and exit notifications.
 */
using UnityEngine.EventSystems;

namespace SOLRETOR {
	public interface IHoverMessageHandlers : IEventSystemHandler
	{
		void OnHoverEnter();
		void OnHoverExit();
	}
}
