/*
 * PlayMaker action that, on entering its state, replaces the store array with every active
 * GameObject tagged with the withTag value, then finishes at once.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Finds a Game Object by Name and/or Tag.
	/// </summary>
	[ActionCategory(ActionCategory.GameObject)]
	[Tooltip("Finds a Game Object by Name and/or Tag.")]
	public class FindGameObjects : FsmStateAction
	{

		[UIHint(UIHint.Tag)]
		[Tooltip("Find a GameObject with this tag. If Object Name is specified then both name and Tag must match.")]
		public FsmString withTag;

		[RequiredField]
		[UIHint(UIHint.Variable)]
		[Tooltip("Store the results in a GameObject variable.")]
		public FsmArray store;

		public override void Reset()
		{
			// Defaults the tag to Untagged and clears the required store binding until a variable
			// is assigned.
			withTag = "Untagged";
			store = null;
		}

        public override void OnEnter()
        {
            Find();
            Finish();
        }

		void Find()
		{
            store.Values = GameObject.FindGameObjectsWithTag(withTag.Value);
		}
	}
}
