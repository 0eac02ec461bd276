/*
 * Marker attribute with no data, used to tag serialized fields.
 */
using UnityEngine;

public class IsSortingLayerAttribute : PropertyAttribute
{
	public IsSortingLayerAttribute() {}
}
