/*
 * Shows one grid slot per selected crewmember. On enter it gathers a MultipleCrewmemberInfoItem
 * from each grid element and wires each slot's button so clicking slot i asks the selection
 * manager FSM to select selection entry i alone. FillData then fills slot i from selection entry i
 * (avatar sprites, body tint, health), hides slots with no crewmember, and writes how many
 * selected crewmembers did not fit into extraStr. With everyFrame the fill repeats each update and
 * the action does not finish.
 */
using HutongGames.PlayMaker;
using System;
using UnityEngine;
using UnityEngine.UI;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("Fills multi crewmember info panel")]
	public class FillMultipleCrewmemberInfo : FsmStateAction
	{
		[RequiredField]
		[ArrayEditor(VariableType.GameObject)]
		public FsmArray selection;

		[ArrayEditor(VariableType.GameObject)]
		public FsmArray uiCrewGridElements;

		[ObjectType(typeof(Text))]
		public FsmObject extraStr;

		public bool everyFrame;

		MultipleCrewmemberInfoItem[] uiItems;

		public override void OnEnter()
		{
			uiItems = Array.ConvertAll(uiCrewGridElements.Values, go => ((GameObject)go).GetComponent<MultipleCrewmemberInfoItem>());

			for (int i = 0; i < uiItems.Length; ++i)
			{
				// Copies the index so each listener captures its own value; a lambda capturing the
				// loop variable i would see its final value, uiItems.Length.
				int ii = i;
				var item = uiItems[i];
				// Clears earlier listeners so re-entering the state does not stack several Click
				// handlers on one button.
				item.button.onClick.RemoveAllListeners();
				item.button.onClick.AddListener(() => { Click(ii); });
			}

			FillData();
			
			if (!everyFrame)
			{
				Finish();
			}
		}

		public override void OnUpdate()
		{
			FillData();
		}

		void Click(int i)
		{
			// The selection can change after the buttons were wired, so the index is checked
			// against its current length.
			if (i < 0 || i >= selection.Values.Length)
			{
				return;
			}

			// The argument variable is written before the event is sent, so the manager's handler
			// can read the chosen crewmember.
			var selGo = GameObject.FindGameObjectWithTag("Selection manager");
			if (selGo != null)
			{
				var selMgFsm = selGo.GetComponent<PlayMakerFSM>();
				selMgFsm.FsmVariables.GetFsmGameObject("select one arg").Value = selection.Values[i] as GameObject;
				selMgFsm.SendEvent("g select one");
			}
		}

		void FillData()
		{
			for (int i = 0; i < uiItems.Length; ++i)
			{
				// Slots past the end of the selection, and null entries, are treated as empty and
				// hidden.
				var crewGo = i < selection.Values.Length ? (GameObject)selection.Values[i] : null;
				if (crewGo != null)
				{
					var crew = crewGo.GetComponent<Crewmember>();

					uiItems[i].head.sprite = crew.avatarHead;
					uiItems[i].body.sprite = crew.avatarBody;
					uiItems[i].body.color = crew.bodySpriteRenderer.color;
					uiItems[i].health.text = crew.health + "/" + crew.maxHealth;
					uiItems[i].gameObject.SetActive(true);
				}
				else
				{
					uiItems[i].body.sprite = null;
					uiItems[i].head.sprite = null;
					uiItems[i].health.text = string.Empty;
					uiItems[i].gameObject.SetActive(false);
				}
			}

			// E.g. 7 selected with 5 slots gives "+2 crewmembers selected", 6 gives "+1 crewmember
			// selected", and 5 or fewer gives an empty string.
			int extra = selection.Values.Length - uiItems.Length;
			(extraStr.Value as Text).text = extra > 0 ? "+" + extra + " crewmember" + (extra == 1 ? string.Empty : "s") + " selected" : string.Empty;
		}
	}
}
