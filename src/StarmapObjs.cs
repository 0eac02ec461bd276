/*
 * Saves and restores an object's transform, PlayMaker FSM state and children to a file named from
 * the prefix. IsSaveable is fixed at true, so Save always writes. After Load, FSM links are
 * resolved one frame later through Link.
 */
using UnityEngine;

namespace SOLRETOR {
	public class StarmapObjs : MonoBehaviourExtended, IPrimaryLoadSave {
		PlayMakerFSM Fsm { get { return GetCachedComponent<PlayMakerFSM>(true); } }

		#region Save & load methods

		// IPrimaryLoadSave
		public bool IsSaveable { get { return true; } }

		public bool Save(string filePrefix) {
			if (!IsSaveable) {
				// modded game ... do not save anything
				return false;
			}

			using (var writer = ES2Writer.Create(filePrefix + ".txt")) {
				writer.Write(transform, "transform");
				SavegameManager.SaveFsm(writer, Fsm);
				SavegameManager.SaveChildren(filePrefix, gameObject, writer);

				writer.Save();
			}

			return true;
		}

		public void Load(string filePrefix, IPrefabFinder pf) {
			using (var reader = ES2Reader.Create(filePrefix + ".txt")) {
				reader.ReadComponent("transform", gameObject);
				var gp = SavegameManager.LoadFsm(reader, Fsm, pf);
				// link next frame, because FSM might not be initialized yet
				this.RunNextFrame(Link, gp);
				SavegameManager.LoadChildren(filePrefix, gameObject, reader, pf);
			}
		}

		public void Link(GoLinkerParams p) {
			SavegameManager.LinkFsm(p, Fsm);
		}

		#endregion Save & load methods
	}
}
