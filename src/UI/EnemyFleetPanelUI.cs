/*
 * Holds references for the enemy fleet panel. Instance finds the panel lazily by the "Enemy fleet
 * panel" tag and caches it once found.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLRETOR.UI
{
	public class EnemyFleetPanelUI : MonoBehaviour
	{
		public Text enemyName;
		public GameObject shipsPanel;
		public EnemyFleetPanelUI_ShipItem shipItemBase;

		static EnemyFleetPanelUI instance;
		
		public static EnemyFleetPanelUI Instance
		{
			get
			{
				if(instance == null)
				{
					GameObject go = GameObject.FindGameObjectWithTag("Enemy fleet panel");
					if(go != null)
					{
						instance = go.GetComponent<EnemyFleetPanelUI>();
					}
				}
				return instance;
			}
		}
	}
}
