/*
 * Assigns a Sprite to the SpriteRenderer on the target object once on state entry.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory ("SOLRETOR")]
	[Tooltip ("...")]
	public class SetSprite : FsmStateAction
	{
		[Tooltip ("The GameObject that the sprite is applied to.")]
		[CheckForComponent(typeof(Renderer))]
		public FsmOwnerDefault gameObject;
		
		[ObjectType (typeof(Sprite))]
		public FsmObject sprite;
		
		public override void Reset()
		{
			gameObject = null;
			sprite = null;
		}
		
		public override void OnEnter()
		{
			DoSetSprite();
			Finish();
		}
		
		void DoSetSprite()
		{
			var go = Fsm.GetOwnerDefaultTarget(gameObject);
			if (go != null)
			{
				var sr = go.GetComponent<SpriteRenderer>();
				if (sr != null)
				{
					// A missing value, or one that is not a Sprite, becomes null and clears the
					// renderer's sprite. Objects without a SpriteRenderer are left unchanged.
					sr.sprite = sprite.Value as Sprite;
				}
			}
		}
	}
}
