/*
 * Each frame, finds the 2D colliders under the mouse, asks their interactables which actions the
 * static, shared selection could take, and takes the first as the cursor action.
 * GetCollider2DsByScreenRect converts screen pixels to world points for each camera and runs
 * non-allocating physics queries. GetPossibleMouseActions sorts the hits by priority and joins
 * their action lists. With debug on, Update rebuilds a text summary that OnGUI draws.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SOLRETOR
{
	public class SelectionManager : MonoBehaviour
	{
		public LayerMask layerMask;
		public bool debug;

		/// <summary>
		/// Static, so every SelectionManager and every static caller share one selection;
		/// AddToSelection keeps it free of duplicates.
		/// </summary>
		private static IList<GameObject> selection = new List<GameObject>();

		/// <summary>
		/// Shared query buffer: each camera query reports at most 32 colliders, and any beyond that
		/// are not returned.
		/// </summary>
		private static Collider2D[] collResults = new Collider2D[32]; // use a fixed size for result array

		// sorts hovered colliders by the priority of their interactables
		private static Comparison<Collider2D> byInteractablePriority = (a, b) => {
			var ai = a != null ? a.GetComponent<MouseInteractable>() : null;
			var bi = b != null ? b.GetComponent<MouseInteractable>() : null;
			// Ascending order, so a lower priority value sorts first; a collider that is null or
			// lacks an interactable compares equal to anything.
			if( ai != null && bi != null ) {
				return ai.priority.CompareTo(bi.priority);
			}
			return 0;
		};

		public bool useOnlyTopmostCam = true;

		private string debugText = string.Empty;

		void Update()
		{
			var posA = (Vector2)Input.mousePosition;
			var collider2ds = GetCollider2DsByScreenRect(posA, posA, layerMask, useOnlyTopmostCam);
			var possibleActions = GetPossibleMouseActions(selection, collider2ds);

			// Sorting puts the lowest priority value first, so that interactable's first action
			// wins; with no action at all, the fallback uses the "cant" event and cursor.
			MouseAction closestAction = possibleActions.Count > 0 ? possibleActions[0] : new MouseAction {
					actors = selection,
					fsmEvent = "cant",
					cursorIcon = "cant",
					tooltip = string.Empty,
				};

			UpdateCursor(closestAction);
			UpdateDebugText(collider2ds, possibleActions, closestAction);
		} // Update

		private void UpdateDebugText(IList<Collider2D> hoveredWorldItems, IList<MouseAction> allPossibleMouseActions, MouseAction currentAction)
		{
			if( debug ) {
				debugText = "Selection (" + selection.Count + "): ";
				foreach( var sel in selection ) {
					debugText += sel.name + "; ";
				}
				debugText += "\n";

				if( hoveredWorldItems.Count > 0 ) {
					debugText += "Hovered items (" + hoveredWorldItems.Count + "): ";
					foreach( var hit in hoveredWorldItems ) {
						debugText += hit.name + "; ";
					}
					debugText += "\n";
					debugText += "All possible mouse actions (" + allPossibleMouseActions.Count + "): ";
					foreach( var possibleAction in allPossibleMouseActions ) {
						debugText += possibleAction.fsmEvent + "; ";
					}
					debugText += "\n";
				}

				debugText += "Click action. cursor: " + currentAction.cursorIcon
					+ ", action: " + currentAction.fsmEvent;
			} // if debug
		}

		private void UpdateCursor(MouseAction action)
		{
			Debug.Log("mouse action: " + action.fsmEvent + ": " + action.tooltip);
		}

		void OnGUI()
		{
			if( debug ) {
				GUI.Label(new Rect(0, 0, 500, 500), debugText);
			}
		}

		public static void ClearSelection()
		{
			selection.Clear();
		}

		public static void AddToSelection(GameObject go)
		{
			if( !selection.Contains(go) ) {
				selection.Add(go);
			}
		}

		private static IList<MouseAction> GetPossibleMouseActions(IList<GameObject> actors, List<Collider2D> targets)
		{
			// Sorts the caller's list in place, so the collider list built in Update also ends up
			// in priority order.
			targets.Sort(byInteractablePriority);

			var actions = new List<MouseAction>();
			foreach( var target in targets ) {
				if( target != null ) {
					var interactable = target.GetComponent<MouseInteractable>();
					if( interactable != null ) {
						actions.AddRange(interactable.ListActions(selection));
					} // if interactable
				} // if target
			} // for targets

			return actions;
		} // GetPossibleMouseActions

		public static List<Collider2D> GetCollider2DsByScreenRect(Vector2 pixelCoordsA, Vector2 pixelCoordsB, int layerMask, bool useOnlyTopmostCam)
		{
			// A rectangle under one pixel wide or under one pixel high counts as a point; for
			// example, corners (10,10) and (10.5,200) give a point query at corner A.
			bool isPointClick = Mathf.Abs(pixelCoordsA.x - pixelCoordsB.x) < 1 || Mathf.Abs(pixelCoordsA.y - pixelCoordsB.y) < 1;
			var result = new List<Collider2D>();
			var cams = PerFrameCache.FindSceneCameras();

			if( useOnlyTopmostCam && cams.Count > 0 ) {
				Camera topmostCam = null;
				foreach( var cam in cams ) {
					if( cam != null ) {
						// The camera with the highest depth wins; if every camera is null, null is
						// added and the loop below skips it.
						if( topmostCam == null || cam.depth > topmostCam.depth ) {
							topmostCam = cam;
						}
					} // if cam != null
				} // foreach cams
				cams.Clear();
				cams.Add(topmostCam);
			} // if useOnlyTopmostCam

			foreach( var cam in cams ) {
				if( cam == null ) { continue; }

				for( int i = 0; i < collResults.Length; ++i ) {
					collResults[i] = null;
				}

				if( isPointClick ) {
					var worldPoint = cam.ScreenToWorldPoint(pixelCoordsA);
					// Only layers that the camera also renders are tested.
					int num = Physics2D.OverlapPointNonAlloc(worldPoint, collResults, layerMask & cam.cullingMask);
					for( int i = 0; i < num; ++i ) {
						result.Add(collResults[i]);
					}
				} else {
					var worldPointA = cam.ScreenToWorldPoint(pixelCoordsA);
					var worldPointB = cam.ScreenToWorldPoint(pixelCoordsB);
					int num = Physics2D.OverlapAreaNonAlloc(worldPointA, worldPointB, collResults, layerMask & cam.cullingMask);
					for( int i = 0; i < num; ++i ) {
						result.Add(collResults[i]);
					}
				}
			} // foreach cam

			return result;
		} // GetCollider2DsByScreenRect

	}
}
