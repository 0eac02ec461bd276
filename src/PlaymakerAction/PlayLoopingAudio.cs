/*
 * Plays an AudioSource clip with looping turned off and imitates a loop by hand. On every update,
 * once playback passes the loop end time, it is moved back to the loop begin time. While the state
 * stays active the middle section repeats. After the state exits the jumps stop, so the clip plays
 * on through its ending section.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("Set AudioSource clip and starts playing it. The clip has starting, looping and ending section")]
    public class PlayLoopingAudio : FsmStateAction
    {
        [RequiredField]
        [CheckForComponent(typeof(AudioSource))]
        [Tooltip("The GameObject with an AudioSource component.")]
        public FsmOwnerDefault gameObject;

        [HasFloatSlider(0f, 1f)]
        [Tooltip("Set the volume.")]
        public FsmFloat volume;

        [ObjectType(typeof(AudioClip))]
        public FsmObject audioClip;
        public FsmFloat loopBeginTime;
        public FsmFloat loopEndTime;

        public FsmBool realtime;

        /// <summary>
        /// Cached in OnEnter. OnUpdate only runs when this was found, because OnEnter finishes the
        /// action otherwise.
        /// </summary>
        AudioSource audio;

        public override void Reset()
        {
            gameObject = null;
            volume = 1f;
            audioClip = null;
            loopBeginTime = null;
            loopEndTime = null;
            realtime = null;
        }

        public override void OnEnter()
        {
            var go = this.Fsm.GetOwnerDefaultTarget(this.gameObject);
            if (go != null)
            {
                this.audio = go.GetComponent<AudioSource>();
                if (this.audio != null)
                {
                    // Native looping would restart from zero and replay the starting section, so
                    // looping is left to OnUpdate.
                    audio.loop = false;

                    audio.clip = this.audioClip.Value as AudioClip;
                    audio.Play();

                    if (!this.volume.IsNone)
                    {
                        this.audio.volume = this.volume.Value;
                    }

                    return;
                }
            }

            Finish();
        }

        public override void OnUpdate()
        {
            // Example: begin 2, end 10. When time first reads above 10, such as 10.02, it is set
            // back to 2. With no end time the clip plays straight to its end, and with no begin
            // time it jumps to 0.
            if (!this.loopEndTime.IsNone && (audio.time > this.loopEndTime.Value))
            {
                this.audio.time = this.loopBeginTime.IsNone ? 0f : this.loopBeginTime.Value;
            }
        }
    }
}
