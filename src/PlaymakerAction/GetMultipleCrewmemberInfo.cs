/*
 * Fills a fixed set of UI grid slots with the avatars and health of the selected crewmembers, and
 * reports how many selected crew did not fit. OnEnter resolves the slot components once into
 * items. GetData then maps selection entry i to slot i, either once or each frame when everyFrame
 * is set.
 */
using HutongGames.PlayMaker;
using UnityEngine.UI;
using System;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("Gets crewmember info for displaying purposes")]
    public class GetMultipleCrewmemberInfo : FsmStateAction
    {
        [RequiredField]
        [ArrayEditor(VariableType.GameObject)]
        public FsmArray selection;

        [ArrayEditor(VariableType.GameObject)]
        public FsmArray uiCrewGridElements;

        [UIHint(UIHint.Variable)]
        public FsmString storeExtraStr;

        public bool everyFrame;

        private MultipleCrewmemberInfoItem[] items;

        public override void OnEnter()
        {
            // Every grid element needs a MultipleCrewmemberInfoItem component. The slot set is
            // fixed here, so later changes to uiCrewGridElements are not picked up until the state
            // is entered again.
            items = System.Array.ConvertAll(uiCrewGridElements.Values, go => ((GameObject)go).GetComponent<MultipleCrewmemberInfoItem>());
            GetData();
            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            GetData();
        }

        void GetData()
        {
            for (var infoIdx = 0; infoIdx < items.Length; infoIdx++)
            {
                // Slots beyond the selection's length, or holding a null entry, are cleared and
                // hidden.
                var crewGo = infoIdx < selection.Values.Length ? (GameObject)selection.Values[infoIdx] : null;
                if (crewGo != null)
                {
                    var crewmember = crewGo.GetComponent<Crewmember>();
                    items[infoIdx].head.sprite = crewmember.avatarHead;
                    items[infoIdx].body.sprite = crewmember.avatarBody;
                    items[infoIdx].body.color = crewmember.bodySpriteRenderer.color;
                    items[infoIdx].health.text = crewmember.health + "/" + crewmember.maxHealth;
                    items[infoIdx].gameObject.SetActive(true);
                }
                else
                {
                    // Only sprites and text are reset here; the body tint from the last shown
                    // crewmember stays until the slot is filled again.
                    items[infoIdx].body.sprite = null;
                    items[infoIdx].head.sprite = null;
                    items[infoIdx].health.text = string.Empty;
                    items[infoIdx].gameObject.SetActive(false);
                }
            }
            // Counts the selected crew beyond the slot count. With 5 slots, 7 selected gives "+2
            // crewmembers selected", 6 gives "+1 crewmember selected", and 5 or fewer leaves the
            // string empty.
            var extras = selection.Values.Length - items.Length;
            storeExtraStr.Value = extras > 0 ? string.Concat("+",extras," crewmember",extras == 1 ? string.Empty : "s"," selected") : string.Empty;
        }
    }
}
