/*
 * Runs a shop's crew-hiring screen every frame. It mirrors the shop's buyable crew into a UI grid,
 * reads the single globally selected object, and sets the price, the hire button's state and the
 * info panels. DoIt runs on enter and on each update, and UpdateGrid rebuilds the grid only when
 * the shop's crew count changes. A hire click calls BuyClicked, which checks shop, selection and
 * credits again before taking the cost and giving the crewmember to the buyer's ship. The click
 * listener is added in OnEnter and removed in OnExit, so the two must come in pairs.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.UI;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
  [ActionCategory("SOLRETOR")]
  [Tooltip("...")]
  public class ShopCrewManager : FsmStateAction
  {
    [RequiredField] [CheckForComponent(typeof(Space.Shop))]
    public FsmOwnerDefault shop;
    
    [RequiredField] [ObjectType(typeof(Ownership.Owner))]
    public FsmEnum buyer;
    
    [RequiredField] [CheckForComponent(typeof(CrewUIGridElement))]
    public FsmGameObject uiGridElement;
    
    [RequiredField] [CheckForComponent(typeof(GridLayoutGroup))]
    public FsmGameObject uiGrid;

    public FsmGameObject selectedElementInfoPanel;
    
    public FsmGameObject noElementSelectedPanel;
    
    public FsmGameObject costWarning;
    
    [ObjectType(typeof(Text))]
    public FsmObject costValue;

    [UIHint(UIHint.Variable)] 
    public FsmGameObject storeSelectedCrewmember;
    
    [ObjectType(typeof(Button))] 
    public FsmObject hireButton;
    
    public FsmGameObject shopFg;
    
    public FsmString shopFgAnim;
    

    /// <summary>
    /// Child count of the shop's crew container at the last rebuild; each frame it is compared with
    /// the current count to decide whether to rebuild.
    /// </summary>
    int lastGridElementCount;

    public override void OnEnter()
    {
      // Seeded from the UI grid's current children, so a grid left filled by an earlier entry is
      // kept when its size matches the shop's crew count.
      lastGridElementCount = uiGrid.Value.transform.childCount;
      ((hireButton.Value as Button).onClick).AddListener(BuyClicked);
      DoIt();
    }

    public override void OnExit()
    {
      ((hireButton.Value as Button).onClick).RemoveListener(BuyClicked);
    }

    public override void OnUpdate()
    {
      DoIt();
    }

    void DoIt()
    {
      var shopGo = Fsm.GetOwnerDefaultTarget(shop);
      var sho = shopGo != null ? shopGo.GetComponent<Space.Shop>() : null;
      var playerData = PerFrameCache.FindPlayerData((Ownership.Owner) buyer.Value);
      
      // this shop doesn't sell crew
      if (sho == null || !sho.crewStation)
      {
        ClearUIGrid();
        // Destroy only takes effect at the end of the frame, and -1 never equals a child count, so
        // the grid is rebuilt once crew are sold again.
        lastGridElementCount = -1;
        UpdatePanelVisibility(false);
        return;
      }

      UpdateGrid(sho);
      
      Buyable crewmember = null;
      // Only an exact single selection counts; an empty or multiple selection leaves nothing
      // chosen.
      var sel = FsmVariables.GlobalVariables.GetFsmArray("g selection").Values;
      if (sel.Length == 1)
      {
        var go = sel[0] as GameObject;
        var crew = go != null ? go.GetComponent<Buyable>() : null;
        // Also turns away crew the shop does not currently list, including a null component.
        if (sho.IsSellingCrew(crew))
          crewmember = crew;
      }

      if (crewmember != null)
      {
        // Written every frame, so BuyClicked reads the crewmember chosen on the latest update.
        storeSelectedCrewmember.Value = crewmember.gameObject;
        // cannot afford crewmember
        bool canBuy = playerData.Credits >= crewmember.CostCredits;
        (hireButton.Value as Button).interactable = canBuy;
        
        if (costWarning.Value != null)
        {
          // The warning is visible exactly when the hire button is disabled.
          costWarning.Value.SetActive(!canBuy);
        }

        (costValue.Value as Text).text = crewmember.CostCredits.ToString();
        
        UpdatePanelVisibility(true);
      }
      else
      {
        storeSelectedCrewmember.Value = null;
        
        UpdatePanelVisibility(false);
      }
    }

    void BuyClicked()
    {
      var shopGo = Fsm.GetOwnerDefaultTarget(shop);
      var sho = shopGo != null ? shopGo.GetComponent<Space.Shop>() : null;
      var playerData = PerFrameCache.FindPlayerData((Ownership.Owner)buyer.Value);
      // Everything is looked up again because the click arrives through the button event, outside
      // DoIt.
      if (storeSelectedCrewmember.Value == null || sho == null || playerData == null)
        return;
      
      var crewmember = storeSelectedCrewmember.Value.GetComponent<Buyable>();
      if (crewmember != null && crewmember.CostCredits <= playerData.Credits)
      {
        if (playerData.Credits < crewmember.CostCredits)
        {
          Debug.LogWarning("Credits would be less than zero after hiring crew for " + crewmember.CostCredits +
            ", clamping to 0. Error in shop code?");
          playerData.Credits = 0;
        }
        else
        {
          playerData.Credits -= crewmember.CostCredits;
        }

        // Records why credits changed, then passes the crewmember to the buyer's ship with the
        // ShopDock and DefaultInitialMoveTo task areas.
        playerData.creditsChangeReasons.Add("crew hire");
        (crewmember as BuyableCrewmember).AssignToShip(playerData.Ship, Ship.TaskArea.ShopDock,
          Ship.TaskArea.DefaultInitialMoveTo);
        // Clearing the stored selection makes a second click before the next DoIt return early.
        storeSelectedCrewmember.Value = null;
        
        // animate fg
        var shopFgGo = shopFg.Value;
        if (shopFgGo != null)
        {
          var animator = shopFgGo.GetComponent<Animator>();
          if (animator != null)
          {
            // The trigger named by shopFgAnim is set only if the foreground object has an
            // Animator.
            animator.SetTrigger(shopFgAnim.Value);
          }
        }
      }
    }
    
    private void UpdatePanelVisibility(bool gridElSelected)
    {
      // Either panel may be unset, and each is toggled only when its state differs.
      if (noElementSelectedPanel.Value != null && noElementSelectedPanel.Value.activeSelf != !gridElSelected)
      {
        noElementSelectedPanel.Value.SetActive(!gridElSelected);
      }

      if (selectedElementInfoPanel.Value != null && selectedElementInfoPanel.Value.activeSelf != gridElSelected)
      {
        selectedElementInfoPanel.Value.SetActive(gridElSelected);
      }
    }

    private void ClearUIGrid()
    {
      foreach (Transform child in uiGrid.Value.transform)
      {
        UnityEngine.Object.Destroy(child.gameObject);
      }
    }

    void UpdateGrid(Space.Shop shop)
    {
      // Only a change in count triggers a rebuild; swapping crew while the count stays the same
      // leaves the grid as it is.
      if (lastGridElementCount != shop.buyableCrewContainer.childCount)
      {
        ClearUIGrid();
      
        int count = 0;
        foreach (Transform child in shop.buyableCrewContainer)
        {
          // A child without Buyable yields null and becomes an empty placeholder cell.
          CreateGridElement(child.GetComponent<Buyable>());
          ++count;
        }

        lastGridElementCount = count;
      }
    }
    
    // Can pass null in position of a placeholder
    void CreateGridElement(Buyable crewmember)
    {
      var go = UnityEngine.Object.Instantiate(uiGridElement.Value);
      // The template may be inactive, so each copy is switched on.
      go.gameObject.SetActive(true);
      var el = go.GetComponent<CrewUIGridElement>();

      if (crewmember != null)
      {
        el.itemGo = crewmember.gameObject;

        el.avatarBody.sprite = crewmember.GridSprite;
        el.avatarBody.enabled = crewmember.GridSprite != null;
        el.avatarBody.color = crewmember.GridSpriteTint;

        el.avatarHead.sprite = crewmember.GridSprite2;
        el.avatarHead.enabled = crewmember.GridSprite2 != null;
      }
      // This is placeholder
      else
      {
        el.avatarBody.enabled = false;
        el.avatarHead.enabled = false;
      }

      // With worldPositionStays false, SetParent keeps the local transform, so layout matches
      // ShopItemManager which resets scale.
      go.transform.SetParent(uiGrid.Value.transform, false);
    }   
  }
}
