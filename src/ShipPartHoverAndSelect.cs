/*
 * Shows an outline on a ship part while it is selected, hovered or about to be selected, choosing
 * the colour from its owner and state. Update writes only when visibility flips, and OnEnable
 * forces a write so the outline is correct as soon as the part becomes active.
 */
using UnityEngine;

namespace SOLRETOR
{
  [RequireComponent(typeof(Selectable))]
  [RequireComponent(typeof(Hoverable))]
  public class ShipPartHoverAndSelect : MonoBehaviourExtended
  {
    private Ownership Ownership { get { return GetCachedComponent<Ownership>(true); } }
    private Selectable Selectable { get { return GetCachedComponent<Selectable>(true); } }
    private Hoverable Hoverable { get { return GetCachedComponent<Hoverable>(true); } }

    public OutlineDrawer outlineDrawer;

    private void OnEnable()
    {
      UpdateOutline(true);
    }

    private void Update()
    {
      UpdateOutline(false);
    }

    private void UpdateOutline(bool forceUpdate)
    {
      if (outlineDrawer == null) return;

      var show = Selectable.selected || Hoverable.hover || Selectable.aboutToBeSelected;
      // The colour is only picked when visibility changes or on a forced update, so moving from
      // hover to selected while already shown keeps the earlier colour.
      if (outlineDrawer.enabled != show || forceUpdate)
      {
        outlineDrawer.enabled = show;
        if (show)
        {
          // White stays in use when no GlobalVisualSettings exists, or when no branch below
          // matches.
          var color = Color.white;
          var visSettings = GlobalVisualSettings.Instance;
          if (visSettings != null)
          {
            // Enemy parts have no about-to-be-selected colour and stay white in that state; every
            // other owner uses the own-side colours.
            if (Ownership != null && Ownership.GetOwner() == Ownership.Owner.Enemy)
            {
              if (Selectable.selected)
              {
                color = visSettings.notMineSelectedOutlineColor;
              }
              else if (Hoverable.hover)
              {
                color = visSettings.notMineHoverOutlineColor;
              }
            }
            else
            {
              if (Selectable.selected)
              {
                color = visSettings.selectedOutlineColor;
              }
              else if (Hoverable.hover)
              {
                color = visSettings.hoverOutlineColor;
              }
              else if (Selectable.aboutToBeSelected)
              {
                color = visSettings.aboutToBeSelectedOutlineColor;
              }
            }
          }
          outlineDrawer.SetColor(color);
        }
      }
    }
  }
}
