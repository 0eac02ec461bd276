/*
 * Each frame, resizes a list panel to fit the items of whichever of four sub-panels is active, and
 * declares the row components those lists hold.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLRETOR.UI {
  public class IntViewListsPanelUI : MonoBehaviour {

    public GameObject combatPanel;
    public GameObject nukesPanel;
    public GameObject passivePanel;
    public GameObject hangarsPanel;

    public int combatItemSpacing = 100;
    public int nukesItemSpacing = 100;
    public int passiveItemSpacing = 100;
    public int hangarItemSpacing = 100;

    public int panelBottomSpace = 10;

    public Button combatButton;
    public Button nukesButton;
    public Button miscButton;
    public Button shipsButton;

    public IntViewListsPanelUI_CombatItem combatItemBase;
    public IntViewListsPanelUI_NukesItem nukesItemBase;
    public IntViewListsPanelUI_PassiveItem miscItemBase;
    public IntViewListsPanelUI_ShipItem hangarItemBase;

    public RectTransform panelRect;

    /// <summary>
    /// Sub-panels are checked in the order combat, nukes, passive, hangars, and the first active
    /// one counts; with none active, itemCount stays 0.
    /// </summary>
    void Update() {
      int itemCount = 0;
      if (combatPanel.activeSelf) {
        itemCount = combatPanel.transform.childCount - 1;
      }
      else if (nukesPanel.activeSelf) {
        itemCount = nukesPanel.transform.childCount - 1;
      }
      else if (passivePanel.activeSelf) {
        itemCount = passivePanel.transform.childCount - 1;
      }
      else if (hangarsPanel.activeSelf) {
        itemCount = hangarsPanel.transform.childCount - 1;
      }

      // With a combatPanel anchored y of -50, panelBottomSpace 10 and three children in the active
      // panel, posY is 60, itemCount 2 and the height 60+2*100=260.
      int posY = -(int) (combatPanel.transform as RectTransform).anchoredPosition.y + panelBottomSpace;
      int endY = posY + itemCount * combatItemSpacing;

      panelRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, endY);
    }

    private static IntViewListsPanelUI instance;
    /// <summary>
    /// Found on first use by the "Upgrade panel" tag and cached; null while no such object exists.
    /// </summary>
    public static IntViewListsPanelUI Instance {
      get {
        if (instance == null) {
          var go = GameObject.FindGameObjectWithTag("Upgrade panel");
          if (go != null) {
            instance = go.GetComponent<IntViewListsPanelUI>();
          }
        }
        return instance;
      }
    }

  }

  /// <summary>
  /// Base for list rows: a status Text plus the ModuleData the row was filled from.
  /// </summary>
  public abstract class IntViewListsPanelUI_Item : MonoBehaviour {
    public Text status;

    /// <summary>
    /// NonSerialized keeps this runtime cache out of Unity's saved scene and prefab data.
    /// </summary>
    [System.NonSerialized]
    public ModuleData cachedModuleData;
  }

  public class IntViewListsPanelUI_CombatItem : IntViewListsPanelUI_Item {
    public Button selectButton;
    public Button aimButton;
    public Image statusBar;
    public Image readyHighlight;
    public Image icon;
    public Text itemName;
    public Button autofireOnButton;
    public Button autofireOffButton;
  }

  public class IntViewListsPanelUI_NukesItem : IntViewListsPanelUI_Item {
    public Text name;
    public Image icon;
    public Button selectButton;
  }

  public class IntViewListsPanelUI_PassiveItem : IntViewListsPanelUI_Item {
    public Button button;
    public Image icon;
    public Text name;
  }

  public class IntViewListsPanelUI_ShipItem : IntViewListsPanelUI_Item {
    public Button button;
    public Image icon;
    public Text name;
  }
}
