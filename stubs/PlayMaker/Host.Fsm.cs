// Host API part for the state-machine stand-in: Reset forgets the global variables and the machine list.
using HutongGames.PlayMaker;

namespace StandIns {
	public static partial class Host {
		static partial void ResetFsm() {
			PlayMakerGlobals.Instance = new PlayMakerGlobals();
			PlayMakerFSM.FsmList.Clear();
		}
	}
}
