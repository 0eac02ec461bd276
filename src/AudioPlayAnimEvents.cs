/*
 * Plays one-shot clips called from animation events and keeps the AudioSource pitch in step with
 * how the Animator treats time. It checks the pitch on every Update and again right after each
 * one-shot starts. An Animator in Normal update mode follows Time.timeScale; in any other mode the
 * pitch is held at 1.
 */
using UnityEngine;

namespace SOLRETOR
{
    [RequireComponent(typeof(Animator))]
    [RequireComponent(typeof(AudioSource))]
    public class AudioPlayAnimEvents : MonoBehaviourExtended
    {
        ////////////////////////////////////////////////////////////////////////
        // PRIVATE
        ////////////////////////////////////////////////////////////////////////

        /////////////////////////////////////////////////
        // properties

        private AudioSource AudioSource
        {
            get { return GetCachedComponent<AudioSource>(isStatic: true); }
        }

        private Animator Animator
        {
            get { return GetCachedComponent<Animator>(isStatic: true); }
        }

        ////////////////////////////////////////////////////////////////////////
        // PUBLIC
        ////////////////////////////////////////////////////////////////////////

        public void AudioPlayOneShot(AudioClip clip)
        {
            AudioSource.PlayOneShot(clip);
            AdjustPitch();
        }

        private void Update()
        {
            AdjustPitch();
        }

        private void AdjustPitch()
        {
            // Normal-mode animators slow down with Time.timeScale, so the sound does too: a
            // timeScale of 0.5 gives a pitch of 0.5. Other modes keep the pitch at 1.
            if (Animator.updateMode == AnimatorUpdateMode.Normal)
            {
                // The pitch is written only when it differs, so frames with no change leave the
                // source untouched.
                if (AudioSource.pitch != Time.timeScale)
                {
                    AudioSource.pitch = Time.timeScale;
                }
            }
            else
            {
                if (AudioSource.pitch != 1f)
                {
                    AudioSource.pitch = 1f;
                }
            }
        }
    }
}
