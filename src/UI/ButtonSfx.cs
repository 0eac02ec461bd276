/*
 * Plays hover and click sounds through the shared UIAudioPlayer, using this object's clips or the
 * player's defaults when they are unset. Sounds are skipped while an attached Selectable is not
 * interactable. If there is no Selectable or no player, the handlers behave as described below.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SOLRETOR.UI
{
    using Selectable = UnityEngine.UI.Selectable;

    public class ButtonSfx : MonoBehaviourExtended, IPointerEnterHandler, IPointerClickHandler
    {
        ////////////////////////////////////////////////////////////////////////
        // Fields
        ////////////////////////////////////////////////////////////////////////

        public AudioClip click;
        public AudioClip hover;


        ////////////////////////////////////////////////////////////////////////
        ///// Properties
        ////////////////////////////////////////////////////////////////////////

        private Selectable Selectable
        {
            // The handlers treat a null result as interactable and play the sound.
            get { return GetCachedComponent<Selectable>(isStatic: true); }
        }


        ////////////////////////////////////////////////////////////////////////
        ///// Methods
        ////////////////////////////////////////////////////////////////////////

        public void OnPointerEnter(PointerEventData eventData)
        {
            Selectable s = Selectable;
            if (s != null && !s.interactable)
            {
                return;
            }
            // With no UIAudioPlayer instance, hovering is silent.
            UIAudioPlayer p = UIAudioPlayer.Instance;
            if (p != null)
            {
                p.PlayOneShot(hover != null ? hover : p.defaultButtonHover);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            Selectable s = Selectable;
            if (s != null && !s.interactable)
            {
                return;
            }
            UIAudioPlayer p = UIAudioPlayer.Instance;
            if (p != null)
            {
                // Falls back to the player's default click when no clip is set.
                p.PlayOneShot(click != null ? click : p.defaultButtonClick);
            }
        }
    }
}
