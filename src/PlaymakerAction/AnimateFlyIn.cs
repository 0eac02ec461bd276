/*
 * Slides the parent of the fighter camera in after a delay, moving it over a random duration from
 * 110 units left of its current position back to that position. Once the window has passed, the
 * parent is snapped to the end point and doneEvent is sent.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction {

	[ActionCategory("SOLRETOR")]
	[Tooltip("...")]
	public class AnimateFlyIn : FsmStateAction {
		public FsmFloat delay;
		public FsmFloat randomMinTime;
		public FsmFloat randomMaxTime;
		public FsmVector3 fromLocalPos;
		public FsmVector3 toLocalPos;
		public FsmGameObject fighterCamera;
		public FsmEvent doneEvent;
		public bool realTime;

		private float animDuration;
		private float timer;
		private Transform fighterTrans;
		private Vector3 fighterFromPos;
		private Vector3 fighterToPos;

		public override void OnEnter() {
            fighterTrans = fighterCamera.Value.transform.parent;
            // Both end points are taken from the current world position, so the motion always ends
            // where the fighter started.
            fighterFromPos = fighterTrans.position - new Vector3(110,0,0);
            fighterToPos = fighterTrans.position;

            animDuration = UnityEngine.Random.Range(randomMinTime.Value, randomMaxTime.Value);
			timer = 0;
		}

		public override void OnUpdate() {
			if (timer >= delay.Value) {
				float actualTimer = timer - delay.Value;
	            // With delay 1, duration 2 and timer 2, the lerp factor is 0.5 and the fighter is
	            // halfway. Vector3.Lerp clamps any factor above 1.
	            fighterTrans.position = Vector3.Lerp(fighterFromPos, fighterToPos, actualTimer / animDuration);
			}
            timer += realTime ? Time.unscaledDeltaTime : Time.deltaTime;
			if (timer > delay.Value + animDuration) {
                fighterTrans.position = fighterToPos;
                Fsm.Event(doneEvent);
			}
		}
	}
}
