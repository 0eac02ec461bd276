/*
 * Plays the chosen clip once through the shared UIAudioPlayer instance and finishes immediately;
 * if no player instance exists, nothing plays.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using SOLRETOR.UI;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]	
	[Tooltip("...")]
	public class UIAudioPlay : FsmStateAction
	{
		[RequiredField]
		[ObjectType(typeof(AudioClip))]
		public FsmObject audioClip;

		public override void OnEnter()
		{
			DoIt();
			Finish();
		}

		void DoIt()
		{
			UIAudioPlayer player = UIAudioPlayer.Instance;
			if ( player != null )
			{
				player.PlayOneShot(audioClip.Value as AudioClip);
			}
		}
	}
}
