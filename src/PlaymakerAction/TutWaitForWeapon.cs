/*
 * Polls every frame until none of the owner's unpacked weapon modules is without a target, then
 * fires allHaveTarget and finishes. With no such weapons, it fires on the first update. If
 * allHaveTarget is unset, it waits indefinitely.
 */
using HutongGames.PlayMaker;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("...")]
	public class TutWaitForWeapon : FsmStateAction
	{
		[RequiredField]
		[ObjectType(typeof(Ownership.Owner))]
		public FsmEnum owner;
		public FsmEvent allHaveTarget;

		public override void OnEnter()
		{
		}

		public override void OnUpdate()
		{
			if ( allHaveTarget != null )
			{
				ModuleData md = PerFrameCache.FindModule((m) =>
					m.type == ModuleData.Type.Weapon
					&& !m.IsPackedForStoring
					&& m.Weapon.Target == null
					&& m.Ownership.GetOwner() == (Ownership.Owner)owner.Value
				);
				if ( md == null )
				{
					Fsm.Event(allHaveTarget);
					Finish();
				}
			}
		}
	}
}
