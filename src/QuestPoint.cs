/*
 * Holds quest identifiers set in the inspector and an active flag for an object in the scene.
 */
using UnityEngine;

namespace SOLRETOR {
namespace Space {
public class QuestPoint : MonoBehaviour {
	public string questFsmId;
	public string questPointId;
	public bool active;
}
}
}
