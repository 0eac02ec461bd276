/*
 * Runs a shop's module-buying screen every frame. It mirrors the shop's buyable modules into a UI
 * grid, resolves the single global selection to a module the shop sells, and sets the price text,
 * buy button and panels. A purchase needs enough credits and a storage container of the buyer's
 * that is neither packed nor full; FindNotFullStorage checks this when the button is enabled and
 * again in BuyClicked. On purchase the cost is deducted, the item is given to the buyer's ship
 * and, if it is a module, put into that storage. The click listener is added in OnEnter and
 * removed in OnExit.
 */
using System;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using SOLRETOR.UI;
using UnityEngine;
using UnityEngine.UI;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
  [ActionCategory("SOLRETOR")]
  [Tooltip("...")]
  public class ShopItemManager : FsmStateAction
  {
    [RequiredField] [CheckForComponent(typeof(Space.Shop))]
    public FsmOwnerDefault shop;
    
    [RequiredField] [ObjectType(typeof(Ownership.Owner))]
    public FsmEnum buyer;
    
    [RequiredField] 
    public FsmGameObject uiGridElement;
    
    [RequiredField] [CheckForComponent(typeof(GridLayoutGroup))]
    public FsmGameObject uiGrid;

    public FsmGameObject selectedElementInfoPanel;
    
    public FsmGameObject noElementSelectedPanel;
    
    public FsmGameObject costWarning;
    
    [ObjectType(typeof(Text))]
    public FsmObject costValue;

    [UIHint(UIHint.Variable)] 
    public FsmGameObject storeSelectedItem;
    
    [ObjectType(typeof(Button))] 
    public FsmObject buyButton;

    public FsmString buyResourceText;

    public FsmGameObject shopFg;
    
    public FsmString shopFgAnim;
    
    public FsmGameObject storageUIPrefab;

    /// <summary>
    /// Child count of the shop's module container at the last rebuild, compared each frame to
    /// decide whether to rebuild.
    /// </summary>
    int lastGridElementCount;

    public override void OnEnter()
    {
      // Seeded from the UI grid's existing children, so a grid whose size already matches the
      // shop's module count is kept.
      lastGridElementCount = uiGrid.Value.transform.childCount;
      ((buyButton.Value as Button).onClick).AddListener(BuyClicked);
      DoIt();
    }

    public override void OnExit()
    {
      ((buyButton.Value as Button).onClick).RemoveListener(BuyClicked);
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
      
      // this shop doesn't sell modules
      if (sho == null || !sho.moduleStation)
      {
        ClearUIGrid();
        UpdatePanelVisibility(false);
        return;
      }

      UpdateGrid(sho);
      
      Buyable item = null;
      // Only a single selected object is considered, and only if the shop is selling it as a
      // module.
      var sel = FsmVariables.GlobalVariables.GetFsmArray("g selection").Values;
      if (sel.Length == 1)
      {
        var go = sel[0] as GameObject;
        var module = go != null ? go.GetComponent<Buyable>() : null;
        if (sho.IsSellingModule(module))
          item = module;
      }

      if (item != null)
      {
        // Written every frame, so BuyClicked reads the item chosen on the latest update.
        storeSelectedItem.Value = item.gameObject;
        
        // cannot afford item or no available storage for storing it
        bool canBuy = playerData.Credits >= item.CostCredits && FindNotFullStorage() != null;
        (buyButton.Value as Button).interactable = canBuy;
        if (costWarning.Value != null)
        {
          // The same warning covers both causes, too few credits and no free storage.
          costWarning.Value.SetActive(!canBuy);
        }

        (costValue.Value as Text).text = item.CostCredits.ToString();
        
        UpdatePanelVisibility(true);
      }
      else
      {
        storeSelectedItem.Value = null;
        
        UpdatePanelVisibility(false);
      }
    }

    ModuleData FindNotFullStorage()
    {
      // Matches a storage container owned by the buyer that is neither packed for storing nor
      // full.
      return PerFrameCache.FindModule(m => 
        m.type == ModuleData.Type.StorageContainer && 
        !m.IsPackedForStoring && 
        !m.Storage.IsFull && 
        m.Ownership.GetOwner() == (Ownership.Owner) buyer.Value
      );
    }

    void BuyClicked()
    {
      // Storage is checked again at click time, since it may have filled after the button was
      // enabled; with none free, the click does nothing.
      var storage = FindNotFullStorage();
      var shopGo = Fsm.GetOwnerDefaultTarget(shop);
      var sho = shopGo != null ? shopGo.GetComponent<Space.Shop>() : null;
      var playerData = PerFrameCache.FindPlayerData((Ownership.Owner)buyer.Value);
      if (storeSelectedItem.Value == null || sho == null || playerData == null || storage == null)
        return;
      
      var item = storeSelectedItem.Value.GetComponent<Buyable>();
      if (item != null && item.CostCredits <= playerData.Credits)
      {
        if (playerData.Credits < item.CostCredits)
        {
          Debug.LogWarning("Credits would be less than zero after buying smth for " + item.CostCredits +
            ", clamping to 0. Error in shop code?");
          playerData.Credits = 0;
        }
        else
        {
          playerData.Credits -= item.CostCredits;
        }

        // The reason text comes from buyResourceText rather than a fixed string.
        playerData.creditsChangeReasons.Add(buyResourceText.Value);
        item.AssignToShip(playerData.Ship);

        // storage ui (new module count!) only if it's a module
        if (item is BuyableModule)
        {
          // Only BuyableModule items go into the storage found at the start of the click; other
          // Buyable items are just given to the ship.
          storage.Storage.AddToStorage(item.gameObject);
        
          // our best chance to refresh storage panels are when it's in sync with this shop panel
          CreateIfNeeded.Do(storageUIPrefab.Value);
        }
        
        // Clearing the stored selection makes a second click before the next DoIt return early.
        storeSelectedItem.Value = null;
        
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
      // Only a change in the shop's module count triggers a rebuild.
      if (lastGridElementCount != shop.buyableModulesContainer.childCount)
      {
        ClearUIGrid();
      
        int count = 0;
        foreach (Transform child in shop.buyableModulesContainer)
        {
          // A child without Buyable yields null and becomes an empty placeholder cell.
          CreateGridElement(child.GetComponent<Buyable>());
          ++count;
        }

        lastGridElementCount = count;
      }
    }
    
    // Can pass null in position of a placeholder
    void CreateGridElement(Buyable item)
    {
      var go = UnityEngine.Object.Instantiate(uiGridElement.Value);
      // The template may be inactive, so each copy is switched on.
      go.gameObject.SetActive(true);
      
      // it can be either ModuleUIGridElement or a crewmember CrewUIGridElement
      var el = go.GetComponent<CrewUIGridElement>();
      if (el != null)
      {
        if (item != null)
        {
          el.itemGo = item.gameObject;

          el.avatarBody.sprite = item.GridSprite;
          el.avatarBody.enabled = item.GridSprite != null;
          el.avatarBody.color = item.GridSpriteTint;

          el.avatarHead.sprite = item.GridSprite2;
          el.avatarHead.enabled = item.GridSprite2 != null;
          // Unlike the body sprite, the head sprite also takes its own tint here.
          el.avatarHead.color = item.GridSprite2Tint;
        }
        // This is null object or we don't sell such thing only for a while, it's a placeholder
        else
        {
          el.avatarBody.enabled = false;
          el.avatarHead.enabled = false;
        }
      }
      else
      {
        // Without CrewUIGridElement the template must carry ModuleUIGridElement, whose fields are
        // used without a null check.
        var el2 = go.GetComponent<ModuleUIGridElement>();
        if (item != null)
        {
          el2.container = ModuleUIGridElement.Container.Shop;
          el2.itemGo = item.gameObject;

          el2.image.sprite = item.GridSprite;
          if (el2.healthFilledImage != null)
          {
            // The fill shows missing health: an item at 0.75 normalized health gets a fill of
            // 0.25.
            el2.healthFilledImage.fillAmount = 1 - item.GridNormalizedHealth;
          }

          el2.image.enabled = true;
          el2.text.text = item.GridText;

          if (el2.hoverable != null)
          {
            // Hover details read from the item's HoverableModule.
            el2.hoverable.SetDataSource(item.GetCachedComponent<HoverableModule>());
          }
        }
        // This is placeholder
        else
        {
          el2.image.enabled = false;
        }
      }

      // SetParent without the false flag keeps the world transform, so scale and depth are
      // corrected below.
      go.transform.SetParent(uiGrid.Value.transform);
      
      // this must be done explicitly because we spawn this from outside canvas!
      go.transform.localScale = Vector3.one;
      // Depth is zeroed after parenting; x and y keep the world position that SetParent preserved.
      var pos = go.transform.position;
      pos.z = 0;
      go.transform.position = pos;
    }    
  }
}
