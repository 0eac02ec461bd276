/*
 * Holds the hover info Text, reached through Instance, which looks up the object tagged "Hover
 * info panel" on first use and caches it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLRETOR.UI {
  public class HoverInfoUI : MonoBehaviour {

    public Text info;

    private static HoverInfoUI instance;
    public static HoverInfoUI Instance {
      get {
        if (instance == null) {
          var go = GameObject.FindGameObjectWithTag("Hover info panel");
          if (go != null) {
            instance = go.GetComponent<HoverInfoUI>();
          }
        }
        return instance;
      }
    }

  }
}
