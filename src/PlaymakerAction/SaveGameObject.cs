using UnityEngine;
using HutongGames.PlayMaker;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("...")]
	public class SaveGameObject : FsmStateAction
	{
		[RequiredField]
		public FsmOwnerDefault gameObject;
		[Tooltip("If set then after creating GO or finding GO from scene, that GO is populated with data from savegame")]
		public FsmString savegameKey;

		public FsmEvent notSavable;
		public FsmEvent done;


		public override void OnEnter()
		{
			// Finishing first means every exit below leaves the action completed, whichever event
			// is sent.
			Finish();

			var go = Fsm.GetOwnerDefaultTarget(gameObject);

			var primary = go != null
			              ? go.GetComponent(typeof(IPrimaryLoadSave)) as IPrimaryLoadSave
			              : null;
			// A missing IPrimaryLoadSave component, one that is not saveable and an empty key are
			// reported as notSavable, before anything stored under the key is cleared.
			if (primary == null || !primary.IsSaveable || string.IsNullOrEmpty(savegameKey.Value)) {
				Fsm.Event(notSavable);
				return;
			}

			// Clears every stored entry under this key's path before saving, so stale child data
			// cannot survive a save.
			ES2.Delete(savegameKey.Value + "/");

			if (!primary.Save(savegameKey.Value)) {
				Fsm.Event(notSavable);
				return;
			}

			Fsm.Event(done);
		}
	}
}
