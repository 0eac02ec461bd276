/*
 * An empty MonoBehaviourExtended subclass with no fields or methods of its own.
 */
using UnityEngine;

namespace SOLRETOR
{
	public class StarmapShipRadar : MonoBehaviourExtended
	{
		
	}
}
