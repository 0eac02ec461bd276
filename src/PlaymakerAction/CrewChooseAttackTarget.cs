/*
 * Chooses an attack target for the owning crewmember from objects of the opposite owner within
 * detectionRange, stores it, and sends found or notFound. A random roll first decides whether
 * living enemy doors are considered. If not, or if no door qualifies, the closest enemy crewmember
 * is taken. Only when no crewmember is in range is the closest enemy module taken. With everyFrame
 * the whole choice, including the door roll, is redone on every update, and found is sent each
 * time.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using System;
using System.Collections.Generic;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("Chooses attack target for crew. Picks closest enemy (opposite owner check) or closest module if no crew")]
    public class CrewChooseAttackTarget : FsmStateAction
    {
        [Tooltip("Crewmember who does it")]
        public FsmOwnerDefault gameObject;

        [Tooltip("How close the enemy must be to detect it")]
        public FsmFloat detectionRange = new FsmFloat() { Value = 40f };

        /// <summary>
        /// Chance per call of looking for doors first: 0.25 means about one call in four, 0 means
        /// never and 1 means always.
        /// </summary>
        [RangeAttribute(0, 1)]
        public FsmFloat chooseDoorLikelyness;

        [UIHint(UIHint.Variable)]
        public FsmGameObject storeTarget;

        public FsmEvent found;
        public FsmEvent notFound;

        public bool everyFrame;

        private Crewmember crew;

		public override void OnEnter()
			{
                GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);

                if (go != null)
                {
                    crew = go.GetComponent<Crewmember>();
                }

                Do();

                if (!everyFrame) { Finish(); }
			}
			
		public override void OnUpdate()
			{
                Do();
			}
			
			private void Do()
			{
                
                if (crew == null)
                {
                    Finish(); return;
                }

                Vector2 myCrewPos = crew.transform.position;
                // enemyOwner is whatever Ownership.GetOpposite returns for the crew's own owner,
                // and every candidate must have exactly that owner.
                Ownership.Owner enemyOwner = Ownership.GetOpposite(crew.Ownership.GetOwner());

                if (UnityEngine.Random.value < chooseDoorLikelyness.Value)
                {
                    // Doors with zero health are skipped, so a broken door is not chosen again.
                    List<Door> doors = PerFrameCache.FindDoors((d) => d != null && d.Ownership.GetOwner() == enemyOwner && d.Health > 0 && Vector2.Distance(d.transform.position, myCrewPos) <= detectionRange.Value);
                    
                    if (doors.Count > 0)
                    {
                        // Sorting by distance to the crew puts the nearest at index 0; List.Sort
                        // does not guarantee the order of equal distances.
                        doors.Sort((a, b) => Vector2.Distance(a.transform.position, myCrewPos).CompareTo(Vector2.Distance(b.transform.position, myCrewPos)));
                        Door closestDoor = doors[0];
                    
                        storeTarget.Value = closestDoor.gameObject;
                        Fsm.Event(found);
                        return;
                    }
                }

                List<Crewmember> crews = (List<Crewmember>)PerFrameCache.FindCrewmembers((c) => c != null && c.Ownership.GetOwner() == enemyOwner && Vector2.Distance(c.transform.position, myCrewPos) <= detectionRange.Value);

                // Crew take priority: modules are searched only when no enemy crewmember is within
                // range, even if a module is closer.
                if (crews.Count <= 0)
                {                      
                    List<ModuleData> modules = PerFrameCache.FindModules((m) => m != null && m.Ownership.GetOwner() == enemyOwner && Vector2.Distance(m.transform.position, myCrewPos) <= detectionRange.Value);
                    if (modules.Count <= 0)
                    {
                        Fsm.Event(notFound); return;
                    }
                    modules.Sort((a, b) => Vector2.Distance(a.transform.position, myCrewPos).CompareTo(Vector2.Distance(b.transform.position, myCrewPos)));
                    ModuleData closestMod = modules[0];
            
                    storeTarget.Value = closestMod.gameObject;
                    Fsm.Event(found);
                }
                else
                {
                    crews.Sort((a, b) => Vector2.Distance(a.transform.position, myCrewPos).CompareTo(Vector2.Distance(b.transform.position, myCrewPos)));
                    Crewmember closestCrew = crews[0];
            
                    storeTarget.Value = closestCrew.gameObject;
                    Fsm.Event(found);
                }
			}
    }
}
