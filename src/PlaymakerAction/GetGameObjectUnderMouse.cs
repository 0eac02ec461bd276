/*
 * Finds the object under the mouse cursor by querying 2D colliders at the cursor point, keeping
 * the one whose layer comes earliest in priorityLayerMask and storing it in storeGameObject. DoIt
 * runs on entry and, with everyFrame, on every update. Hover enter and exit go out only when the
 * pick differs from hoverGO, the previous pick. Unchecked messages go to every collider on any
 * listed layer. OnExit sends a final hover exit to the current pick.
 */
using System.Collections.Generic;
using UnityEngine;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using HutongGames.PlayMaker.Extensions;
using UnityEngine.EventSystems;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("Gets a game object under mouse. Those game objects are filtered by and prioritized by layer")]
	public class GetGameObjectUnderMouse : FsmStateAction
	{
		
		/// <summary>
		/// Each entry is a layer index matched against GameObject.layer, not a bit mask; earlier
		/// entries win.
		/// </summary>
		[UIHint(UIHint.Layer)]
		public FsmInt[] priorityLayerMask;
		public FsmBool useOnlyTopmostCam;
		
		[UIHint(UIHint.Variable)]
		public FsmGameObject storeGameObject;
		public bool sendHoverEvents;
		public bool everyFrame;
		
		GameObject hoverGO;
		/// <summary>
		/// Objects sent an unchecked enter on the last run; they get the matching unchecked exit on
		/// the next run.
		/// </summary>
		List<GameObject> hoverUncheckedHoverables;
		
		
		public override void OnEnter()
		{
			// Clearing the previous pick means the first DoIt treats any object found as new and
			// sends it a hover enter.
			hoverGO = null;
			hoverUncheckedHoverables = new List<GameObject>();
			storeGameObject.Value = null;
			DoIt();
			
			if (!everyFrame)
			{
				Finish();
			}
		}
		
		
		public override void OnExit()
		{
			if (sendHoverEvents && hoverGO != null)
			{
				ExecuteEvents.Execute<IHoverMessageHandlers>(hoverGO, null, (x, y) => x.OnHoverExit());
			}
		}
		
		
		public override void OnUpdate()
		{
			if (everyFrame)
			{
				DoIt();
			}
		}
		
		
		void DoIt()
		{
			// The same point is passed as both corners, so the query covers only the cursor
			// position.
			Collider2D[] collidersFound = AddToSelection.GetCollider2DsByScreenRect(Input.mousePosition, Input.mousePosition, priorityLayerMask,
				useOnlyTopmostCam.Value);
			
			var collider = PickHighestPriorityCollider(collidersFound, priorityLayerMask);
			var go = (collider == null) ? null : collider.gameObject;
			
			if (go != hoverGO)
			{
				if (sendHoverEvents)
				{
					if (hoverGO != null)
					{
						ExecuteEvents.Execute<IHoverMessageHandlers>(hoverGO, null, (x, y) => x.OnHoverExit());
					}
					
					if (go != null)
					{
						ExecuteEvents.Execute<IHoverMessageHandlers>(go, null, (x, y) => x.OnHoverEnter());
					}
				}
				
				hoverGO = go;
				storeGameObject.Value = hoverGO;
			}
			
			if (sendHoverEvents)
			{
				foreach (var uncheckedHoverable in hoverUncheckedHoverables)
				{
					if (uncheckedHoverable != null)
					{
						ExecuteEvents.Execute<IHoverUncheckedMessageHandlers>(uncheckedHoverable, null, (x, y) => x.OnHoverUncheckedExit());
					}
				}
				// Each run exits all previous unchecked objects and re-enters all current ones, so
				// an object that stays under the cursor gets an exit followed by an enter every
				// time.
				hoverUncheckedHoverables.Clear();
				foreach (var col in collidersFound)
				{
					bool usedInHoveringSearch = false;
					foreach (var layerFilter in priorityLayerMask)
					{
						if (col != null && col.gameObject != null && col.gameObject.layer == layerFilter.Value)
						{
							usedInHoveringSearch = true;
							break;
						}
					}
					if (usedInHoveringSearch)
					{
						var uncheckedHoverable = col.gameObject;
						if (uncheckedHoverable != null)
						{
							hoverUncheckedHoverables.Add(uncheckedHoverable);
							ExecuteEvents.Execute<IHoverUncheckedMessageHandlers>(uncheckedHoverable, null, (x, y) => x.OnHoverUncheckedEnter());
						}
					}
				}
			}
		}
		
		
		static Collider2D PickHighestPriorityCollider (Collider2D[] colliders, FsmInt[] priorityLayerMask)
		{
			if (colliders == null || colliders.Length <= 0)
			{
				return null;
			}
			
			// Layers are the outer loop, so layer order decides, not collider order: with layers
			// [8, 0] and colliders on layers 0 then 8, the layer 8 collider is returned.
			foreach (var layerFilter in priorityLayerMask) // FsmInt layer in priority order
			{
				foreach (var col in colliders) // loop through all colliders found
				{
					if (col != null && col.gameObject != null && col.gameObject.layer == layerFilter.Value)
					{
						return col;
					}
				}
			}
			return null;
		}
		
	}
}
