/*
 * Sets up a shop screen once on entering, then finishes at once. Each category object is shown or
 * made interactable to match the shop's stations, and the matching foreground pieces are toggled
 * the same way. A default panel index is stored in a variable for later states.
 */
using UnityEngine.UI;
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
  [ActionCategory("SOLRETOR")]
  [Tooltip("...")]
  public class ShopGameObjectActivator : FsmStateAction
  {
    [RequiredField] [CheckForComponent(typeof(Space.Shop))]
    public FsmOwnerDefault shop;

    public FsmGameObject anyResource;
    
    public FsmGameObject fuel;
    
    public FsmGameObject organics;
    
    public FsmGameObject explosives;
    
    public FsmGameObject exotics;
    
    public FsmGameObject synthetics;
    
    public FsmGameObject metals;
    
    public FsmGameObject repair;
    
    public FsmGameObject crew;

    public FsmGameObject modules;
    
    public FsmGameObject shopFg;
    
    [UIHint(UIHint.Variable)] 
    public FsmInt storeDefaultPanelIndex;
    
    public override void OnEnter()
    {
      DoIt();
      Finish();
    }

    void DoIt()
    {
      var root = Fsm.GetOwnerDefaultTarget(shop);
      // Without a shop root or Shop component nothing changes, the stored panel index included.
      if (root == null)
        return;

      var sho = root.GetComponent<Space.Shop>();
      if (sho == null)
        return;

      // The generic resource entry is on when any of the six resource stations is.
      SetActive(anyResource, sho.fuelStation || sho.organicsStation || sho.explosivesStation || sho.exoticsStation || sho.syntheticsStation || sho.metalsStation);
      SetActive(fuel, sho.fuelStation);
      SetActive(organics, sho.organicsStation);
      SetActive(explosives, sho.explosivesStation);
      SetActive(exotics, sho.exoticsStation);
      SetActive(synthetics, sho.syntheticsStation);
      SetActive(metals, sho.metalsStation);
      SetActive(repair, sho.repairStation);
      SetActive(crew, sho.crewStation);
      SetActive(modules, sho.moduleStation);

      var shopFgGo = shopFg.Value;
      if (shopFgGo != null)
      {
        // A set shopFg must carry a ShopForeground, whose pieces are toggled with the same station
        // flags.
        var fg = shopFgGo.GetComponent<ShopForeground>();
        SetActive(fg.fuelGO, sho.fuelStation);
        SetActive(fg.organicsGO, sho.organicsStation);
        SetActive(fg.explosivesGO, sho.explosivesStation);
        SetActive(fg.exoticsGO, sho.exoticsStation);
        SetActive(fg.syntheticsGO, sho.syntheticsStation);
        SetActive(fg.metalsGO, sho.metalsStation);
        SetActive(fg.repairGO, sho.repairStation);
        SetActive(fg.crewGO, sho.crewStation);
        SetActive(fg.moduleGO, sho.moduleStation);
      }

      // The first station in the order modules 3, crew 2, repair 1 wins, else 0; a shop with crew
      // and repair stations stores 2.
      int idx = 0;
      if (sho.moduleStation)
        idx = 3;
      else if (sho.crewStation)
        idx = 2;
      else if (sho.repairStation)
        idx = 1;

      storeDefaultPanelIndex.Value = idx;
    }

    static void SetActive(FsmGameObject goVar, bool show)
    {
      SetActive(goVar != null ? goVar.Value : null, show);
    }

    static void SetActive(GameObject go, bool show)
    {
      if (go == null)
        return;

      // Selectables such as buttons stay visible and only change interactability, while other
      // objects are activated or deactivated; either is written only when it differs.
      var selectable = go.GetComponent<UnityEngine.UI.Selectable>();
      if (selectable != null)
      {
        if (selectable.interactable != show)
        {
          selectable.interactable = show;
        }
      }
      else
      {
        if (go.activeSelf != show)
        {
          go.SetActive(show);
        }        
      }
    }
  }
}
