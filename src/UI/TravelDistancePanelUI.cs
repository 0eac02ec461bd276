/*
 * Exposes a text field for distance and cost, plus a static Instance that finds the panel by tag
 * whenever none is cached and then caches it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLRETOR.UI
{
	public class TravelDistancePanelUI
		: MonoBehaviour
	{
		private static TravelDistancePanelUI instance;

		public Text distanceAndCost;

		public static TravelDistancePanelUI Instance
		{
			get
			{
				if(instance == null)
				{
					var go = GameObject.FindGameObjectWithTag("Travel distance hover");
					if(go != null)
					{
						instance = go.GetComponent<TravelDistancePanelUI>();
					}
				}
				return instance;
			}
		}
	}
}
