/*
 * Holds the upgrade popup's image, texts and buttons, plus a static Instance that finds the panel
 * by tag whenever none is cached and then caches it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLRETOR.UI
{
	public class UpgradePopupPanelUI
		: MonoBehaviour
	{
		private static UpgradePopupPanelUI instance;
		
		public Image image;
		public Text title;
		public Text level;
		public Text description;
		public Text effects;

		/// <summary>
		/// The fields below are grouped under this header in the inspector.
		/// </summary>
		[Header("Upgrade specific")]
		public GameObject upgradePanel;
		public Text nextLevelEffects;
		public Text upgradeCostMat;
		public Button upgradeModuleButton;
		public Button useModuleButton;
		public Button uiClose;

		public static UpgradePopupPanelUI Instance
		{
			get
			{
				if(instance == null)
				{
					var go = GameObject.FindGameObjectWithTag("Upgrade popup panel");
					if(go != null)
					{
						instance = go.GetComponent<UpgradePopupPanelUI>();
					}
				}
				return instance;
			}
		}
	}
}
