/*
 * Holds a list of perk prefabs set in the inspector, with no logic of its own.
 */
using UnityEngine;

namespace SOLRETOR
{
  public class ShipSpecificPerks : MonoBehaviour
  {
    public Perk[] perkPrefabs;
  }
}
