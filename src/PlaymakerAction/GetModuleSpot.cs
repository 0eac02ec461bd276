/*
 * Looks up an operator or repair spot on a module's ModuleData, either the first free one or a
 * fixed one per requester, and stores its object and position. Each failure fires its own event
 * and returns: no target, no ModuleData or no spot array, or an empty array or no free spot. The
 * starting index comes from the requester's instance ID, so the same requester always starts from
 * the same spot.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using HutongGames.PlayMaker.Extensions;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("...")]
	public class GetModuleSpot : FsmStateAction
	{
		public enum SpotType
		{
			None        = 0,
			Operate     = 1,
			Repair      = 2,
		}
		
		[RequiredField]
		public FsmOwnerDefault gameObject;
		public FsmGameObject forWho;
		public SpotType type;
		public bool findFreeSpot;
		
		[UIHint(UIHint.Variable)]
		public FsmGameObject storeSpot;
		[UIHint(UIHint.Variable)]
		public FsmVector2 storePos2D;
		[UIHint(UIHint.Variable)]
		public FsmVector3 storePos3D;
		
		public FsmEvent gameObjectIsNullEvent;
		public FsmEvent invalidGameObjectEvent;
		public FsmEvent noFreeSpotsEvent;
		
		public bool everyFrame;
		
		public override void Reset()
		{
			gameObject = null;
			everyFrame = false;
		}
		
		public override void OnEnter()
		{
			DoIt();
			
			if (!everyFrame)
			{
				Finish();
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
			GameObject go = this.Fsm.GetOwnerDefaultTarget(gameObject);
			if (go == null)
			{
				Fsm.Event(gameObjectIsNullEvent);
				return;
			}
			
			ModuleData module = go.GetComponent<ModuleData>();
			if (module == null)
			{
				Fsm.Event(invalidGameObjectEvent);
				return;
			}
			
			CrewAssignmentSpot[] spots = null;
			if (type == SpotType.Operate)
			{
				spots = module.operatorSpots;
			}
			else if (type == SpotType.Repair)
			{
				spots = module.repairSpots;
			}
			// SpotType.None also lands here, because it leaves spots null.
			if (spots == null)
			{
				Fsm.Event(invalidGameObjectEvent);
				return;
			}
			// Guards FindSpot's modulo against a zero length.
			if (spots.Length <= 0)
			{
				Fsm.Event(noFreeSpotsEvent);
				return;
			}
			
			CrewAssignmentSpot spot = findFreeSpot ? FindFreeSpot(spots, forWho.Value) : FindSpot(spots, forWho.Value);
			if (spot != null)
			{
				storeSpot.Value = spot.gameObject;
				// The 2D variable takes the x and y of the world position; z is dropped.
				storePos2D.Value = spot.transform.position;
				storePos3D.Value = spot.transform.position;
			}
			else
			{
				// On failure the outputs are cleared, so no earlier spot stays stored.
				storeSpot.Value = null;
				storePos2D.Value = Vector2.zero;
				storePos3D.Value = Vector3.zero;
				
				Fsm.Event(noFreeSpotsEvent);
			}
		}
		
		CrewAssignmentSpot FindFreeSpot(CrewAssignmentSpot[] spots, GameObject forWho)
		{
			if (spots.Length <= 0)
			{
				return null;
			}
			
			// Halving and Abs keep the index non-negative: ID -10 gives 5, so with 3 spots the
			// scan checks indices 2, 0, 1 and returns the first with no assigned crewmember; a
			// null requester starts at 0.
			int randomIndex = forWho == null ? 0 : Mathf.Abs(forWho.GetInstanceID() / 2);
			for (int i = 0; i < spots.Length; i++)
			{
				var spot = spots[(i + randomIndex) % spots.Length];
				if (spot != null && spot.assignedCrewmember == null)
				{
					return spot;
				}
			}
			return null;
		}
		
		CrewAssignmentSpot FindSpot(CrewAssignmentSpot[] spots, GameObject forWho)
		{
			int randomIndex = forWho == null ? 0 : Mathf.Abs(forWho.GetInstanceID() / 2);
			// Returns the spot at the requester's index whether or not it is occupied, and can
			// return a null entry.
			return spots[randomIndex % spots.Length];
		}
	}
	
}
