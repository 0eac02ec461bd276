/*
 * Copies display data of a Crewmember on the target into FSM variables, once or every frame. It
 * fires noCrewmemberEvent when the target or its Crewmember is missing. Skill lines come from
 * BuildSkillsString, which turns each skill into a colored row of diamonds through SkillToStars.
 * It then joins the lines with GetModuleInfo.BuildString. Both helpers are static, so they can
 * also be called without the action.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using System.Collections.Generic;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("Gets crewmember info for displaying purposes")]
	public class GetCrewmemberInfo : FsmStateAction
	{
		//--------------------------------------------------------------
		[RequiredField]
		[CheckForComponent(typeof(Crewmember))]
		public FsmOwnerDefault gameObject;

		[UIHint(UIHint.Variable)]
		public FsmString storeDisplayName;

		[UIHint(UIHint.Variable)]
		public FsmString storeDescription;

		[UIHint(UIHint.Variable)]
		[HutongGames.PlayMaker.ObjectType(typeof(Sprite))]
		public FsmObject storeAvatarBodyIcon;

		[UIHint(UIHint.Variable)]
		[HutongGames.PlayMaker.ObjectType(typeof(Sprite))]
		public FsmObject storeAvatarHeadIcon;

		[UIHint(UIHint.Variable)]
		public FsmColor storeBodyColorTint;

		[UIHint(UIHint.Variable)]
		public FsmString storeSkills;

		[UIHint(UIHint.Variable)]
		public FsmString storeHealthStr;

		[HutongGames.PlayMaker.ObjectType(typeof(Crewmember.Type))]
		public FsmEnum storeType;

		[UIHint(UIHint.Variable)]
		public FsmFloat storeEffectiveMoveSpeed;

		public FsmEvent noCrewmemberEvent;

		public bool everyFrame;
		//--------------------------------------------------------------
		public GetCrewmemberInfo()
		{

		}
		//--------------------------------------------------------------
		public override void OnEnter()
		{
			GetData();

			if (!everyFrame)
				Finish();
		}
		//--------------------------------------------------------------
		public override void OnUpdate()
		{
			GetData();
		}
		//--------------------------------------------------------------
		void GetData()
		{
			// A missing target or component sends noCrewmemberEvent on every call, which means
			// every frame when everyFrame is set.
			var go = Fsm.GetOwnerDefaultTarget(gameObject);
			if (go != null)
			{
				var crewmember = go.GetComponent<Crewmember>();
				if (crewmember != null)
				{
					storeType.Value 			= crewmember.type;
					storeDisplayName.Value 		= crewmember.displayName;
					storeDescription.Value 		= crewmember.description;
					storeAvatarBodyIcon.Value 	= crewmember.avatarBody;
					storeAvatarHeadIcon.Value 	= crewmember.avatarHead;
					storeBodyColorTint.Value 	= crewmember.bodySpriteRenderer.color;

					// These outputs are written only when a variable is assigned, which skips the
					// work for unused ones.
					if (!storeEffectiveMoveSpeed.IsNone)
						storeEffectiveMoveSpeed.Value = crewmember.EffectiveMoveSpeed;

					// Only Regular crew get skill and health text; every other type shows "None"
					// and an empty health string.
					if (crewmember.type == Crewmember.Type.Regular)
					{
						if (!storeSkills.IsNone) 		storeSkills.Value 		= BuildSkillsString(crewmember, false);
						// Health is shown as "current/max", for example "7/10".
						if (!storeHealthStr.IsNone) 	storeHealthStr.Value 		= crewmember.health + "/" + crewmember.maxHealth;
					}
					else
					{
						if (!storeSkills.IsNone) 		storeSkills.Value 		= "None";
						if (!storeHealthStr.IsNone) 	storeHealthStr.Value 	= string.Empty;
					}						
				}
				else
					Fsm.Event(noCrewmemberEvent);
			}
			else
				Fsm.Event(noCrewmemberEvent);
		}
		//--------------------------------------------------------------
		public static string BuildSkillsString(Crewmember crewmember, bool oneLine)
		{
			List<string> skills = new List<string>();
 
			int maxStars = 5;

			// These default ranges are used when no GlobalVisualSettings instance exists.
			var visual = new GlobalVisualSettings.MinMaxSkills();
			if (GlobalVisualSettings.Instance != null) 
				visual = GlobalVisualSettings.Instance.minMaxSkills;
			
			// A skill is listed only when its base value is nonzero, while its stars come from the
			// effective value.
			if (crewmember.skillRepair != 0.0f)
				skills.Add(string.Format("       Module repairs:\t{0}", SkillToStars(crewmember.EffectiveSkillRepair, visual.minRepairSkill,  visual.maxRepairSkill, maxStars)));       
			
			if (crewmember.skillOperate != 0.0f)
				skills.Add(string.Format("Module operations:\t{0}", SkillToStars(crewmember.EffectiveSkillOperate, visual.minOperateSkill, visual.maxOperateSkill, maxStars)));
			
			if (crewmember.moveSpeed != 0.0f)
				skills.Add(string.Format("            Move speed:\t{0}", SkillToStars(crewmember.EffectiveMoveSpeed,   visual.minMoveSpeed, visual.maxMoveSpeed, maxStars)));

			// A resource consumer appends its own info lines after the skill lines.
			var consumer = crewmember.ResourceConsumer;
			if (consumer != null)
				consumer.AddToInfoList(skills);
			
			return GetModuleInfo.BuildString(skills, oneLine);
		}
		//--------------------------------------------------------------
		public static string SkillToStars(float skill, float minSkill, float maxSkill, int maxPossibleStars)
		{
			// Scales the skill into the min-max range and rounds it to stars. For example, 0.6
			// with a range of 0 to 1 and 5 stars gives 3. Equal bounds give the full count and
			// avoid dividing by zero.
			int numStars = maxSkill != minSkill ? Mathf.RoundToInt((skill - minSkill) / (maxSkill - minSkill) * maxPossibleStars) : maxPossibleStars;
			// Out-of-range skills are clamped, so at least one star always shows.
			numStars 	= Mathf.Clamp(numStars, 1, maxPossibleStars);

			// maxPossibleStars / 2 is integer division, giving 2 for 5 stars. One star is red, and
			// three stars are green.
			var color 	= numStars == 1 ? "#ff0000" : (numStars < maxPossibleStars / 2 ? "orange" : "#00ff00");

			// A Unity rich-text color tag wraps the diamonds; for example, three green stars
			// become "<color=#00ff00>♦♦♦</color>".
			return "<color="+color+">" + string.Empty.PadRight(numStars, '♦') + "</color>";
		}
		//--------------------------------------------------------------
	}
}
