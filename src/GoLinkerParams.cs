// What a Load keeps for its Link on the next frame: the FSM's saved state and its GameObject variables' saved paths.
using System.Collections.Generic;

namespace SOLRETOR {
	public class GoLinkerParams {
		public string fsmState;
		// FSM GameObject variable name -> absolute scene path ("" for null), resolved by SavegameManager.LinkFsmVars.
		public Dictionary<string, string> fsmGoVarPaths;
	}
}
