/*
 * Tutorial wait that re-queries modules every frame. It fires allModulesManned once none of the
 * owner's unpacked modules lacks EnoughOps. When a module type is chosen, it fires
 * allSpecificModulesManned once every unpacked module of that type is manned, or noSpecificModules
 * if the owner has none of that type.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using System.Collections.Generic;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("...")]
	public class TutWaitForCrew : FsmStateAction
	{
		[RequiredField]
		[ObjectType(typeof(Ownership.Owner))]
		public FsmEnum owner;
		public FsmEvent allModulesManned;
		[ObjectType(typeof(ModuleData.Type))]
		public FsmEnum specificModuleType;
		public FsmEvent allSpecificModulesManned;
		public FsmEvent noSpecificModules;

		public override void OnEnter()
		{
		}

		public override void OnUpdate()
		{
			// Finish does not return here, so the type-specific check below still runs in the same
			// update.
			if ( allModulesManned != null )
			{
				ModuleData md = PerFrameCache.FindModule((m) =>
					!m.IsPackedForStoring
					&& !m.EnoughOps
					&& m.Ownership.GetOwner() == (Ownership.Owner)owner.Value
				);
				if ( md == null )
				{
					Fsm.Event(allModulesManned);
					Finish();
				}
			}

			if ( !specificModuleType.IsNone && allSpecificModulesManned != null )
			{
				ModuleData.Type t = (ModuleData.Type)specificModuleType.Value;
				Ownership.Owner o = (Ownership.Owner)owner.Value;
				List<ModuleData> list = PerFrameCache.FindModules((m) =>
					m != null
					&& m.type == t
					&& m.Ownership.GetOwner() == o
					&& !m.IsPackedForStoring
				);
				// An empty list is reported as noSpecificModules rather than counting as all
				// manned.
				if ( list.Count > 0 )
				{
					bool foundUnmanned = false;
					foreach ( ModuleData md in list )
					{
						// Any single module without EnoughOps keeps the wait going for another
						// frame.
						if ( !md.EnoughOps )
						{
							foundUnmanned = true;
						}
					}
					if ( !foundUnmanned )
					{
						Fsm.Event(allSpecificModulesManned);
						Finish();
					}
				}
				else
				{
					Fsm.Event(noSpecificModules);
					Finish();
				}
			}
		}
	}
}
