/*
 * Splits a number of seconds into days, hours, minutes and seconds and writes them through
 * formatDHMS into storeString, once or every frame.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("...")]
	public class FormatTime : FsmStateAction
	{
		/// <summary>
		/// {0} is days, {1} hours, {2} minutes and {3} seconds; the default shows the clock part
		/// first with two digits each.
		/// </summary>
		public string formatDHMS		= "{1:00}:{2:00}:{3:00} day {0}";

		public FsmInt totalSecondsInt;
		public FsmFloat totalSecondsFloat;

		[RequiredField]
		[UIHint(UIHint.Variable)]
		public FsmString storeString;

		public bool everyFrame;

		//--------------------------------------------------------------
		public override void OnEnter()
		{
			DoIt();

			if (!everyFrame)
				Finish();
		}
		//--------------------------------------------------------------
		public override void OnUpdate()
		{
			if (everyFrame)
				DoIt();
		}
		//--------------------------------------------------------------
		void DoIt()
		{
			//calculate the individual components from the seconds total
			//give preference to totalSecondsInt if it is != 0
			float seconds = totalSecondsFloat.Value;
			// A zero int falls back to the float input, so an int of zero cannot override a
			// nonzero float.
			if (totalSecondsInt.Value != 0)
				seconds = totalSecondsInt.Value;

			// For example, 90061 s gives days 1, hours 25 % 24 = 1, minutes 1501 % 60 = 1 and secs
			// 1, which formats as "01:01:01 day 1".
			int days    = Mathf.FloorToInt(seconds / (60 * 60 * 24));
			int hours   = Mathf.FloorToInt(seconds / (60 * 60)) % 24;
			int minutes = Mathf.FloorToInt(seconds / 60) % 60;
			int secs    = Mathf.FloorToInt(seconds % 60);

			storeString.Value = string.Format(formatDHMS, days, hours, minutes, secs);
		}
	}
}
