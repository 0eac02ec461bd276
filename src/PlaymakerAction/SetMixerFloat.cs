/*
 * Sets an exposed AudioMixer parameter to a float value, once or every frame while everyFrame is
 * set.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.Audio;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory ("SOLRETOR")]
	[Tooltip ("...")]
	public class SetMixerFloat : FsmStateAction
	{
		[ObjectType (typeof(AudioMixer))]
		public FsmObject mixer;
		public FsmString name;
		public FsmFloat value;

		public bool everyFrame;

		public override void OnEnter ()
		{
			DoIt();

			if (!everyFrame)
				Finish();
		}

		public override void OnUpdate()
		{
			DoIt();
		}

		void DoIt ()
		{
			// A missing mixer, or an object that is not an AudioMixer, makes the call do nothing.
			var mixer = this.mixer.Value as AudioMixer;

			if (mixer != null)
				mixer.SetFloat (name.Value, value.Value);
		}
	}
}
