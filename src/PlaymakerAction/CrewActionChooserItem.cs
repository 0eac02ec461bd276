/*
 * Picks the first game object under the mouse cursor that suits one crew command, and writes it to
 * FSM variables along with the command's cursor and tooltip. DoIt queries 2D colliders at the
 * mouse point. DoPostCheckAll then filters them by layer order, by the selected PostCheck test and
 * by an ownership test, and the winning object is stored. Several of these actions are meant to
 * share one syncCmdChosen variable: the first that finds a match sets it true, and every later one
 * sees the flag and does nothing. When a match exists and the chosen mouse button is released that
 * frame, cmdEvent is sent.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using Cursor = SOLRETOR.UI.UISkin.Cursor;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("...")]
	public class CrewActionChooserItem : FsmStateAction
	{
		[UIHint(UIHint.Variable)]
		[ObjectType(typeof(Cursor))]
		public FsmEnum storeCursor;

		[UIHint(UIHint.Variable)]
		[Tooltip("Set to false before all CrewActionChooserItem actions. When the first possible cmd is found, no are checked if they all use the same sync variable")]
		public FsmBool syncCmdChosen;

		[UIHint(UIHint.Variable)]
		public FsmGameObject storeGameObject;
		public FsmVector2 mouseScreenPos;
		public FsmBool useOnlyTopmostCam;
		public Cursor cmdCursor;
		public FsmString cmdTooltip;
		public FsmEvent cmdEvent;

		/// <summary>
		/// Order matters: DoPostCheckAll tries the layers in array order, so an earlier entry wins
		/// over a later one even when both have a matching collider.
		/// </summary>
		[UIHint(UIHint.Layer)]
		public FsmInt[] cmdLayerMask;

		/// <summary>
		/// For Left, Right and Middle the enum's integer value is passed straight to
		/// Input.GetMouseButtonUp as the button index; LeftOrRight is handled separately as button
		/// 0 or 1.
		/// </summary>
		public MouseButton eventMouseButton;

		[Tooltip("For all matching GOs this additional check is done to filter out unsuitable")]
		public PostCheck postCheck;
		public Ownership.Owner postCheckOwnership;

		[Tooltip("Sometimes post check needs to know the subject of the action (ex does selected module fits to hovered slot)")]
		[ArrayEditor(VariableType.GameObject)]
		public FsmArray selectionForPostCheck;

		[Tooltip("If cmd matches, then this variable is set to cmdTooltip")]
		public FsmString storeCmdTooltip;

		public bool everyFrame;

		public override void OnEnter()
		{
			DoIt();
			if (!everyFrame) { Finish(); }
		}

		public override void OnUpdate()
		{
			if (everyFrame) { DoIt(); }
		}

		private void DoIt()
		{
			// An unset (None) sync variable lets this action run on its own; a true value means an
			// earlier action sharing the variable has already claimed the cursor.
			if (syncCmdChosen.IsNone || !syncCmdChosen.Value)
			{
				// The same point is passed as both corners of the rectangle, so the query covers
				// only the spot under the mouse.
				Collider2D[] colliders = AddToSelection.GetCollider2DsByScreenRect(mouseScreenPos.Value, mouseScreenPos.Value, cmdLayerMask, useOnlyTopmostCam.Value);

				if (colliders != null && colliders.Length > 0)
				{
					GameObject go = DoPostCheckAll(colliders, cmdLayerMask, postCheck, postCheckOwnership, selectionForPostCheck, mouseScreenPos);

					if (go != null)
					{
						storeGameObject.Value = go;
						storeCursor.Value = cmdCursor;
						// Setting the shared flag here is what makes later chooser items skip
						// their checks; this class never clears it, so it must be reset to false
						// before the chain runs again.
						syncCmdChosen.Value = true;
						storeCmdTooltip.Value = cmdTooltip.Value;

						// Only a release counts, so holding the button shows the cursor and
						// tooltip without sending cmdEvent; with LeftOrRight, either button 0 or
						// button 1 going up fires it.
						bool eventMouseButtonUp =
							eventMouseButton == MouseButton.LeftOrRight ? (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1)) :
							Input.GetMouseButtonUp((int)eventMouseButton);

						if (eventMouseButtonUp)
						{
							this.Fsm.Event(this.cmdEvent);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the object of the first collider that lies on a listed layer and passes both
		/// PostCheckOne and PostCheckOwnership. Layers are the outer loop, so with the list [A, B]
		/// a passing collider on A beats a passing one on B even if the B collider comes first in
		/// the array. Returns null when nothing passes, including when layerPriority is empty.
		/// </summary>
		private static GameObject DoPostCheckAll(Collider2D[] colliders, FsmInt[] layerPriority, PostCheck postCheck, Ownership.Owner postCheckOwnership, FsmArray selectionForPostCheck, FsmVector2 mouseScreenPos)
		{
			foreach(FsmInt layer in layerPriority)
			{
				foreach(Collider2D c in colliders)
				{
					if (c.gameObject != null && c.gameObject.layer == layer.Value)
					{
						if (PostCheckOne(c, postCheck, selectionForPostCheck, mouseScreenPos) && PostCheckOwnership(c, postCheckOwnership))
						{
							return c.gameObject;
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// The Now variants add a live-state test on top of the static capability test; an enum
		/// value without a case logs an error and rejects the collider.
		/// </summary>
		private static bool PostCheckOne(Collider2D c, PostCheck postCheck, FsmArray selectionForPostCheck, FsmVector2 mouseScreenPos)
		{
			switch(postCheck)
			{
				case PostCheck.None: return true;
				case PostCheck.IsRepairable: return CheckIsRepairable(c);
				case PostCheck.IsOperatable: return CheckIsOperatable(c);
				case PostCheck.IsRepairableNow: return CheckIsRepairable(c) && CheckIsRepairableNow(c);
				// CheckIsOperatableNow reads ModuleData without a null test, so it must stay behind
				// CheckIsOperatable.
				case PostCheck.IsOperatableNow: return CheckIsOperatable(c) && CheckIsOperatableNow(c);
				case PostCheck.IsLockable: return CheckIsLockable(c);
				case PostCheck.IsSuitableModuleMoveTarget: return CheckIsSuitableModuleMoveTarget(c, selectionForPostCheck);
				case PostCheck.IsInFire: return CheckIsBurning(c, mouseScreenPos.Value);
				default: Debug.LogError("Post check not implemented: " + postCheck); return false;
			}
		}

		private static bool CheckIsRepairable(Collider2D collider)
		{
			if (collider == null) { return false; }

			ModuleData md = collider.GetComponent<ModuleData>();

			if (md == null) { return false; }

			// Only modules that define at least one repair spot count as repairable; an empty
			// array rejects.
			return md.repairSpots.Length > 0;
		}

		private static bool CheckIsOperatable(Collider2D collider)
		{
			if (collider == null) { return false; }

			ModuleData md = collider.GetComponent<ModuleData>();

			if (md == null) { return false; }

			return md.operatorSpots.Length > 0;
		}

		private static bool CheckIsRepairableNow(Collider2D c)
		{
			ModuleData md = c.GetComponent<ModuleData>();

			// A missing ModuleData and full health both give false; for example Health 40 of
			// MaxHealth 100 passes.
			if (md != null && md.Health < md.MaxHealth) { return true; }

			return false;
		}

		private static bool CheckIsOperatableNow(Collider2D c)
		{
			ModuleData md = c.GetComponent<ModuleData>();

			int totalCount = md.operatorSpots.Length;
			int occupiedCount = md.CurrentOpsCount;

			// True while at least one operator spot is free; for example 2 spots with 2 current
			// operators gives false.
			return occupiedCount < totalCount;
		}

		private static bool CheckIsLockable(Collider2D collider)
		{
			if (collider == null) { return false; }

			// Relies on the tag string alone; no Door component is required.
			return collider.gameObject.tag == "Door";
		}

		private static bool CheckIsSuitableModuleMoveTarget(Collider2D collider, FsmArray selectionForPostCheck)
		{
			if (collider == null) { return false; }

			Transform root = collider.transform;

			// Climbs from the collider through its parents until it reaches the object tagged
			// "Module slot root", or until it runs out of parents.
			while(root != null && root.tag != "Module slot root")
			{
				root = root.parent;
			}

			ModuleSlotRoot sr = root == null ? null : root.GetComponent<ModuleSlotRoot>();

			if (sr == null) { return false; }

			ModuleSlot slot = sr.Slot;

			ModuleData.Type[] acceptedTypes = slot == null ? null : slot.acceptedModuleTypes;

			// Slots owned by Enemy are rejected before the selection is even looked at.
			if (slot != null && slot.Ownership.GetOwner() == Ownership.Owner.Enemy) { return false; }

			GameObject selectedGo = null;

			// Only the first element of the selection is used; any further entries are ignored.
			if (selectionForPostCheck != null && selectionForPostCheck.Values != null && selectionForPostCheck.Values.Length > 0)
			{
				selectedGo = (GameObject)selectionForPostCheck.Values[0];
			}

			if (selectedGo != null)
			{
				ModuleData selectedData = selectedGo.GetComponent<ModuleData>();
				
				// The target is accepted when there is no selected object, no ModuleData on it or
				// no slot. Otherwise the selected module's type must be in the slot's accepted
				// list: accepted [A, B] with selected type C returns false.
				if (selectedData != null && acceptedTypes != null)
				{
					return System.Array.IndexOf(acceptedTypes, selectedData.type) >= 0;
				}
			}

			return true;
		}

		private static bool CheckIsBurning(Collider2D collider, Vector2 mouseScreenPos)
		{
			if (collider == null) { return false; }

			Fire fire = collider.GetComponent<Fire>();

			if (fire == null) { return false; }

			// The mouse position is turned into a world point with the scene camera so the fire's
			// intensity can be sampled where the cursor is; without a camera the test fails.
			Camera sceneCam = PerFrameCache.FindSceneCamera(SceneCamera.AnyMainCamera);

			if (sceneCam == null) { return false; }

			Vector3 worldPos = sceneCam.ScreenToWorldPoint(mouseScreenPos);

			return fire.GetIntensity(worldPos) > 0;
		}

		private static bool PostCheckOwnership(Collider2D collider, Ownership.Owner owner)
		{
			// Owner.None turns the filter off. A collider with no Ownership component is also
			// accepted, so only objects that explicitly belong to another owner are rejected.
			if (owner == Ownership.Owner.None) { return true; }

			Ownership o = collider.GetComponent<Ownership>();

			if (o != null)
			{
				return o.GetOwner() == owner;
			}
			else
			{
				// Assuming no owner == any owner
				return true;
			}
		}

		public enum MouseButton
		{
			None = -1,
			Left = 0,
			Right = 1,
			Middle = 2,
			LeftOrRight
		}

		public enum PostCheck
		{
			None,
			IsRepairable,
			IsOperatable,
			IsRepairableNow,
			IsOperatableNow,
			IsLockable,
			IsSuitableModuleMoveTarget,
            IsInFire
		}
	}
}
