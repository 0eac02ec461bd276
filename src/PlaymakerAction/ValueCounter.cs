/*
 * Counts a float linearly from fromValue to toValue over time. Each frame it writes the current
 * value formatted into storeString and raw into storeFloat. When the count ends it sets storeDone,
 * finishes and fires finishedEvent. Equal endpoints finish at once in OnEnter.
 */
namespace SOLRETOR.PlaymakerAction
{
    using HutongGames.PlayMaker;
    using UnityEngine;
    using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

    [ActionCategory("SOLRETOR")]
    [Tooltip("Counts from one value to another with given duration. When done an event is fired. Counting value is stored in formatted string each frame")]
    public class ValueCounter : FsmStateAction
    {
        public FsmFloat fromValue = new FsmFloat() { Value = 0 };
        public FsmFloat toValue = new FsmFloat() { Value = 100 };
        [Tooltip("How many seconds it should take to animate value. Either duration or speed must be set")]
        public FsmFloat duration = new FsmFloat() { Value = 1 };
        [Tooltip("How fast it should animate, +-1 per second. Either duration or speed must be set")]
        public FsmFloat speed = new FsmFloat() { Value = 0 };
        /// <summary>
        /// When true, unscaled delta time is used, so counting continues while Time.timeScale is 0.
        /// </summary>
        public FsmBool realtime;

        /// <summary>
        /// Passed to string.Format with the current value as its single argument {0}.
        /// </summary>
        public FsmString format = new FsmString() { Value = "{0}" };
        [UIHint(UIHint.Variable)]
        public FsmString storeString;
        [UIHint(UIHint.Variable)]
        public FsmFloat storeFloat;
        [UIHint(UIHint.Variable)]
        public FsmBool storeDone;

        public FsmEvent finishedEvent;

        /// <summary>
        /// Progress from 0, reaching 1 or more at the end; it is reset on every enter.
        /// </summary>
        float normalizedValue;

        public override void OnEnter()
        {
            storeDone.Value = false;
            normalizedValue = 0;

            // Mathf.Approximately handles float noise, so nearly equal endpoints also end without
            // animating.
            if (Mathf.Approximately(fromValue.Value, toValue.Value))
            {
                storeString.Value = string.Format(format.Value, fromValue.Value);
                storeFloat.Value = fromValue.Value;
                storeDone.Value = true;
                Finish();
                Fsm.Event(finishedEvent);
                return;
            }

            // The first step runs on entry, so the value has already moved by one frame's delta
            // when the state is entered.
            Inc();
        }

        public override void OnUpdate()
        {
            Inc();
        }

        private void Inc()
        {
            float myDuration = 1;
            // A positive duration takes priority over speed.
            if (duration.Value > 0)
            {
                myDuration = duration.Value;
            } 
            else if (speed.Value > 0)
            {
                // Example: counting from 0 to 100 at speed 20 takes 5 seconds. The endpoints are
                // re-read every frame.
                myDuration = Mathf.Abs(toValue.Value - fromValue.Value) / speed.Value;
            }
            else
            {
                // With neither duration nor speed positive, the count takes a billion seconds, so
                // in practice it never ends.
                myDuration = 1000 * 1000 * 1000;
            }
            float normalizedStep = (realtime.Value ? Time.unscaledDeltaTime : Time.deltaTime) / myDuration;
            normalizedValue += normalizedStep;

            // Mathf.Lerp clamps its parameter to 0..1, so the last value written is exactly
            // toValue even when normalizedValue overshoots.
            float value = Mathf.Lerp(fromValue.Value, toValue.Value, normalizedValue);

            storeString.Value = string.Format(format.Value, value);
            storeFloat.Value = value;

            if (normalizedValue >= 1f)
            {
                storeDone.Value = true;
                Finish();
                Fsm.Event(finishedEvent);
            }
        }

    }

}
