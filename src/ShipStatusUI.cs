/*
 * Shows health and shield text and fill bars for the parent ship. Start places the canvas on the
 * UI camera and runs Update once, so the values are right before the first frame. Each frame the
 * shield group is toggled, and the HUD is shown only for ships at local scale 1 that Owner.Me does
 * not own, and only while the Intview camera exists.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLRETOR
{
  public class ShipStatusUI : MonoBehaviourExtended
  {
    private Ship Ship { get { return GetCachedComponentInParent<Ship>(true); } }

    public Canvas canvas;

    public GameObject healthGroup;
    public Text health;
    public Image healthBar;

    public GameObject shieldGroup;
    public Text shield;
    public Image shieldBar;

    void Start()
    {
      var uiCamera = PerFrameCache.FindUICamera();
      if (uiCamera != null)
      {
        // A plane distance of 0 puts the canvas at the UI camera's position.
        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        canvas.worldCamera = uiCamera;
        canvas.planeDistance = 0;
      }

      Update();
    }

    void Update()
    {
      var ship = Ship;
      if (ship != null)
      {
        health.text = ship.Health + "/" + ship.MaxHealth;
        shield.text = ship.HasShield ? ship.shield.ShieldPoints + "/" + ship.shield.MaxShieldPoints : string.Empty;

        // A zero MaxHealth gives an empty bar; otherwise, for example, 7 of 10 fills 0.7, clamped
        // to 0..1.
        healthBar.fillAmount = ship.MaxHealth == 0 ? 0 : Mathf.Clamp01((float)ship.Health / (float)ship.MaxHealth);

        var hasShield = ship.HasShield;
        // Only calls SetActive when the state actually differs.
        if (hasShield != shieldGroup.activeSelf)
        {
          shieldGroup.SetActive(hasShield);
        }

        if (hasShield)
        {
          shieldBar.fillAmount = ship.MaxShieldPoints == 0 ? 0 : Mathf.Clamp01((float)ship.shield.ShieldPoints / (float)ship.shield.MaxShieldPoints);
        }

        var shouldShowHud = Mathf.Approximately(ship.transform.localScale.x, 1) && ship.Ownership.GetOwner() != Ownership.Owner.Me; // Hide inactive and own ship HUD in the INTVIEW
        // Without an Intview camera in the scene, the HUD is hidden whatever the scale and owner.
        if (shouldShowHud && PerFrameCache.FindSceneCamera(SceneCamera.Intview) == null) shouldShowHud = false;
        if (canvas != null && canvas.gameObject.activeSelf != shouldShowHud)
        {
          canvas.gameObject.SetActive(shouldShowHud);
        }

        if (transform.parent != null && transform.parent.parent != null)
        {
          transform.parent.parent.rotation = Quaternion.identity; // Reset rotation since this object is child of a ship. Rotation must stay non-parented
        }
      }
    }
  }
}
