/*
 * Tints the target's SpriteRenderer once or every frame, optionally restoring the color it had on
 * entry when the state exits.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory ("SOLRETOR")]
	[Tooltip ("...")]
	public class SetSpriteRendererColor : FsmStateAction
	{
		[RequiredField]
		public FsmOwnerDefault gameObject;
		public FsmColor color;
		public bool resetOnExit;
		public bool everyFrame; 
		
		Color initialColor;

		/// <summary>
		/// Found in OnEnter and reused by DoIt and OnExit, so the target is looked up only once per
		/// entry.
		/// </summary>
		SpriteRenderer sr;

		public override void OnEnter ()
		{
			var go = Fsm.GetOwnerDefaultTarget (gameObject);
			if (go != null)
			{
				sr = go.GetComponent<SpriteRenderer> ();
			}

			// Saved before DoIt so that resetOnExit restores the color from before this action
			// ran.
			if (sr != null)
				initialColor = sr.color;

			DoIt();

			if (!everyFrame)
				Finish();
		}

		public override void OnUpdate()
		{
			if (everyFrame)
				DoIt();
		}

		public override void OnExit ()
		{
			if (resetOnExit && sr != null)
				sr.color = initialColor;
		}

		void DoIt ()
		{
			if (sr != null)
				sr.color = color.Value;
		}
	}
}
