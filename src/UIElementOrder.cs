/*
 * Moves a child within its container so that it sits just before the first sibling with a higher
 * order value, keeping ordered elements sorted.
 */
using UnityEngine;

namespace SOLRETOR
{
	public class UIElementOrder : MonoBehaviour
	{
	public int order;

	public static void SetRightSiblingIndex(GameObject container, GameObject child)
	{
		UIElementOrder childOrder = child.GetComponent<UIElementOrder>();
		// A child without the component keeps its current position.
		if (childOrder == null) return;

		int childrenOrder = childOrder.order;

		Transform containerTransform = container.transform;
		// The default is the end, so the child goes last when no sibling has a higher order.
		// Siblings without the component are skipped. With sibling orders 1, 3, 5 and a child
		// order of 3, the index is 2, before the 5.
		int placeBefore = containerTransform.childCount;
		for (int i = 0; i < containerTransform.childCount; i++)
		{
			Transform siblingTransform = containerTransform.GetChild(i);
			UIElementOrder siblingOrder = siblingTransform.GetComponent<UIElementOrder>();
			if (siblingOrder == null) continue;

			if (siblingOrder.order > childrenOrder)
			{
				placeBefore = i;
				break;
			}
		}

		child.transform.SetSiblingIndex(placeBefore);
	}
	}
}
