/*
 * Keeps on-screen markers, keyed by string id, that each point from one Transform toward another,
 * drawn as a UI Image with a child Text label. Add creates or refreshes a marker.
 * UpdatePositionAndValue must then be called before the marker is placed, given its near or far
 * sprite and has its label filled. Remove destroys the marker. SolveDrawPos clips the screen-space
 * line between the two endpoints to an inset screen rectangle.
 */
using System.Collections.Generic;

using SOLRETOR.PlaymakerAction;

using UnityEngine;
using UnityEngine.UI;

namespace SOLRETOR.UI {
  public class GotoMarkersUI : MonoBehaviour {

    /// <summary>
    /// None leaves markers hidden; SourceToDestination clips from the source's screen point,
    /// ScreenToDestination from the screen centre.
    /// </summary>
    public enum Solver { None, SourceToDestination, ScreenToDestination };


    #region Fields

    public GameObject container;
    public Sprite farMarker;
    public Sprite nearMarker;
    /// <summary>
    /// Pixel margins taken off each screen edge to form the rectangle that markers are clamped to.
    /// </summary>
    public RectOffset screenEdgeOffset;

    public SceneCamera cam = SceneCamera.Starmap;

    public float markerTextSpace = 60f;

    public Solver markerPosSolver = Solver.SourceToDestination;


    private class MarkerData {
      public Transform from;
      public Transform to;
      public RectTransform markerRT;
      public string text;
      public GotoMarker.Value value;
    }

    /// <summary>
    /// Each id owns one marker GameObject, and Remove drops the entry together with that object.
    /// </summary>
    Dictionary<string, MarkerData> markerDataDict = new Dictionary<string, MarkerData>();

    #endregion

    /// <summary>
    /// An existing id keeps its GameObjects and only gets new endpoints, colour, label text and value mode.
    /// Sprite is reset to farMarker until the next position update.
    /// </summary>
    public void Add(string id, Transform from, Transform to, Color color, string text, GotoMarker.Value value) {
      Image img = null;
      Text txt = null;
      if (markerDataDict.ContainsKey(id)) {
        MarkerData md = markerDataDict[id];
        md.from = from;
        md.to = to;
        md.text = text;
        md.value = value;
        img = md.markerRT.GetComponent<Image>();
        txt = md.markerRT.GetComponentInChildren<Text>();
      }
      else {
        // A new marker gets a GameObject named by the id under container, an Image that ignores
        // raycasts, and a child Text in the built-in Arial font.
        GameObject markerGo = new GameObject(id, typeof(RectTransform));
        markerGo.transform.SetParent(container.transform, false);

        img = markerGo.AddComponent<Image>();
        img.raycastTarget = false;

        RectTransform markerRt = markerGo.GetComponent<RectTransform>();

        GameObject markerTxtGo = new GameObject(id + " text", typeof(RectTransform));

        markerTxtGo.transform.SetParent(markerRt, false);

        txt = markerTxtGo.AddComponent<Text>();

        txt.raycastTarget = false;

        txt.font = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
        txt.fontSize = 12;

        RectTransform markerTxtRt = markerTxtGo.GetComponent<RectTransform>();
        markerTxtRt.position = new Vector2(64, -36);

        markerDataDict.Add(id, new MarkerData() {
          from = from,
          to = to,
          markerRT = markerRt,
          text = text,
          value = value
        });

        // Size comes from the far sprite's texture only at creation, so later Add calls on the
        // same id keep it.
        markerRt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, farMarker.texture.height);
        markerRt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, farMarker.texture.width);
      }

      img.sprite = farMarker;
      img.color = color;

      txt.text = text;
      txt.color = color;
    }

    public void Remove(string id) {
      if (markerDataDict.ContainsKey(id)) {
        var go = markerDataDict[id].markerRT.gameObject;
        // Destroy cannot be used outside play mode, so DestroyImmediate is used there; an unknown
        // id is ignored.
        if (Application.isPlaying)
          Destroy(go);
        else
          DestroyImmediate(go);
        markerDataDict.Remove(id);
      }
    }

    public void UpdatePositionAndValue(string id) {
      Camera camera = PerFrameCache.FindSceneCamera(cam);
      // With no camera, or with a destroyed or unset endpoint, the marker is left as it was; an
      // unknown id only logs a warning.
      if (camera != null) {

        MarkerData md;
        if (!markerDataDict.ContainsKey(id)) {
          Debug.LogWarning("Missing marker id " + id);
          return;
        }
        md = markerDataDict[id];

        if (md.from == null || md.to == null) {
          return;
        }

        Vector2 fromScreen = (Vector2) camera.WorldToScreenPoint(md.from.position);
        Vector2 toScreen = (Vector2) camera.WorldToScreenPoint(md.to.position);

        bool visible = false;
        bool isOutsideBounds = false;
        Vector2 drawPos = Vector2.zero;
        // Solver.None keeps visible false and drawPos zero, so the marker is hidden below.
        switch (markerPosSolver) {
          case Solver.SourceToDestination:
            drawPos = SolveDrawPos(out isOutsideBounds, fromScreen, toScreen, screenEdgeOffset);
            visible = true;
            break;
          case Solver.ScreenToDestination:
            drawPos = SolveDrawPos(out isOutsideBounds, new Vector2(Screen.width, Screen.height) / 2, toScreen, screenEdgeOffset);
            visible = true;
            break;
        }
        // calculate position since anchors are attached to parent

        drawPos.x -= Screen.width * 0.5f;
        drawPos.y -= Screen.height * 0.5f;

        md.markerRT.localPosition = drawPos;
        // extract back so as it could be re-used below
        drawPos.x += Screen.width * 0.5f;
        drawPos.y += Screen.height * 0.5f;

        md.markerRT.gameObject.SetActive(visible);
        if (visible) {
          md.markerRT.gameObject.SetActive(visible);
          Image img = md.markerRT.GetComponent<Image>();
          // nearMarker shows when the destination lies inside the inset rectangle, and farMarker
          // when the marker is clamped to an edge.
          if (isOutsideBounds && img.sprite != farMarker) {
            img.sprite = farMarker;
          }
          if (!isOutsideBounds && img.sprite != nearMarker) {
            img.sprite = nearMarker;
          }

          Text txt = md.markerRT.GetComponentInChildren<Text>();
          switch (md.value) {
            case GotoMarker.Value.None:
              txt.text = md.text;
              break;
            case GotoMarker.Value.Distance:
              // Both screen points are projected back into world space, and the distance between
              // them is rounded up, so 12.1 shows as 13.
              float d = Vector2.Distance(camera.ScreenToWorldPoint(fromScreen), camera.ScreenToWorldPoint(toScreen));
              txt.text = string.Format("{0}\n{1}", md.text, Mathf.CeilToInt(d));
              break;
          }

          // On an 800-pixel-wide screen a marker at x=760 leaves 40 pixels, below the default 60,
          // so the label moves to x=-32 on the left.
          bool right = Screen.width - drawPos.x > markerTextSpace;
          Vector3 localPos = txt.transform.localPosition;
          localPos.x = right ? 66 : -32;
          localPos.y = -36f;
          localPos.z = 0;

          txt.transform.localPosition = localPos;
        }
      }
    }

    /// <summary>
    /// Each ...Chall value is the fraction t along from→to at which the line meets one inset edge,
    /// and the smallest positive t is kept only when the start is strictly inside. A zero x or y
    /// difference gives infinity or NaN, which the comparisons reject, so that pair of edges is
    /// skipped.
    /// </summary>
    public static Vector2 SolveDrawPos(out bool isOutsideBounds, Vector2 fromScreenPos, Vector2 toScreenPos, RectOffset screenOffset) {
      float left = screenOffset.left;
      float right = Screen.width - screenOffset.right;
      float bottom = screenOffset.bottom;
      float top = Screen.height - screenOffset.top;

      float leftChall = (left - fromScreenPos.x) / (toScreenPos.x - fromScreenPos.x);
      float rightChall = (right - fromScreenPos.x) / (toScreenPos.x - fromScreenPos.x);
      float bottomChall = (bottom - fromScreenPos.y) / (toScreenPos.y - fromScreenPos.y);
      float topChall = (top - fromScreenPos.y) / (toScreenPos.y - fromScreenPos.y);

      float smallest;
      if (fromScreenPos.x > left && fromScreenPos.x < right && fromScreenPos.y > bottom && fromScreenPos.y < top) {
        smallest = 1e9f;
        if (leftChall > 0 && leftChall < smallest) {
          smallest = leftChall;
        }
        if (rightChall > 0 && rightChall < smallest) {
          smallest = rightChall;
        }
        if (topChall > 0 && topChall < smallest) {
          smallest = topChall;
        }
        if (bottomChall > 0 && bottomChall < smallest) {
          smallest = bottomChall;
        }
      }
      else {
        smallest = 1e9f;
      }

      // A start outside the rectangle, or a destination inside it, leaves t at 1 or more, so the
      // result is clamped to the destination and isOutsideBounds is false.
      isOutsideBounds = smallest < 1;

      // On an 800x600 screen with 10-pixel margins, from (400,300) to (1000,300) gives
      // rightChall=(790-400)/600=0.65, so the result is (790,300) and isOutsideBounds is true.
      return fromScreenPos + (toScreenPos - fromScreenPos) * Mathf.Clamp01(smallest);
    }

    private static GotoMarkersUI instance;
    /// <summary>
    /// Found on first use by the "Goto markers" tag and cached; while no tagged object with this
    /// component exists it stays null and is searched again.
    /// </summary>
    public static GotoMarkersUI Instance {
      get {
        if (instance == null) {
          var go = GameObject.FindGameObjectWithTag("Goto markers");
          if (go != null) {
            instance = go.GetComponent<GotoMarkersUI>();
          }
        }
        return instance;
      }
    }

    /// <summary>
    /// Each frame, the shared GotoMarkersControls.effectVisible flag shows or hides every direct
    /// child of this object's transform.
    /// </summary>
    public void Update() {
      for (int i = 0; i < transform.childCount; i++) {
        transform.GetChild(i).gameObject.SetActive(GotoMarkersControls.effectVisible);
      }
    }

  }
}
