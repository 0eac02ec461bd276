/*
 * Drives two shader floats on this object's sprite material. The health value is rewritten only
 * when the parent ship's normalized health changes, and the destruction value is set from outside
 * through UpdateDestructionVisuals.
 */
using UnityEngine;

namespace SOLRETOR
{
  public class ShipDamageVisualizer : MonoBehaviourExtended
  {
    private Ship Ship { get { return GetCachedComponentInParent<Ship>(true); } }
    private SpriteRenderer SpriteRenderer { get { return GetCachedComponent<SpriteRenderer>(true); } }

    /// <summary>
    /// Holds the last value sent to the material, so Update writes it only on a change.
    /// </summary>
    float lastNormalizedShipHealth;

    /// <summary>
    /// With the defaults, full health gives 0 and zero health gives 0.5, because Lerp runs from Min
    /// to Max as health rises. For example, health 0.5 gives 0.25.
    /// </summary>
    public string healthShaderParamName = "_DissolveEdgeRange";
    public float healthShaderParamMin = 0.5f;
    public float healthShaderParamMax;

    public string destrShaderParamName = "_DissolveIntensity";
    public float destrShaderParamMin;
    public float destrShaderParamMax = 1f;

    void Start()
    {
      lastNormalizedShipHealth = Ship.NormalizedHealth;
      UpdateHealthVisuals(lastNormalizedShipHealth);
    }

    void Update()
    {
      var normalizedHealth = Ship.NormalizedHealth;
      if (lastNormalizedShipHealth != normalizedHealth)
      {
        UpdateHealthVisuals(normalizedHealth);
        lastNormalizedShipHealth = normalizedHealth;
      }
    }

    private void UpdateHealthVisuals(float normalizedHealth)
    {
      // Mathf.Lerp clamps its factor to 0..1, so health outside that range still gives a value
      // between Min and Max.
      var shaderParamValue = Mathf.Lerp(healthShaderParamMin, healthShaderParamMax, normalizedHealth);

      var spriteRenderer = SpriteRenderer;
      if (spriteRenderer != null)
      {
        spriteRenderer.material.SetFloat(healthShaderParamName, shaderParamValue);
      }
    }

    /// <summary>
    /// With the defaults, the level maps straight onto 0..1, clamped the same way as health.
    /// </summary>
    public void UpdateDestructionVisuals(float normalizedDestrLevel)
    {
      var shaderParamValue = Mathf.Lerp(destrShaderParamMin, destrShaderParamMax, normalizedDestrLevel);

      var spriteRenderer = SpriteRenderer;
      if (spriteRenderer != null)
      {
        spriteRenderer.material.SetFloat(destrShaderParamName, shaderParamValue);
      }
    }
  }
}
