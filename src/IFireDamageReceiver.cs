/*
 * Event-system handler that takes fire damage with a float intensity.
 */
using UnityEngine.EventSystems;

namespace SOLRETOR {
	public interface IFireDamageReceiver : IEventSystemHandler {
		void ApplyFireDamage(float intensity);
	}
}
